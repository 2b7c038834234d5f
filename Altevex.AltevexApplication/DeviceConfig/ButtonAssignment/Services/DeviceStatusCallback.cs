/*
 * Decodes 8-byte device reports for a pid and republishes them through MediatR as connection,
 * key-release or profile-change notifications. The factory hands out CallbackFunc, which forwards
 * each report to CallbackFunction.
 */
using System;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.CoreEvents;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.AltevexApplication.Messaging.Models.SettingChanges;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceState;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Services
{
    public class DeviceStatusCallback : IDisposable
    {
        public const byte ButtonReleasedCode = 1;

        private IMediator _mediator;
        private ILogger<DeviceStatusCallback> _logger;

        /// <summary>
        /// Set in the constructor and cleared by Dispose; delegates already handed out keep working
        /// because callers hold their own reference to the lambda.
        /// </summary>
        public Func<int, byte[], Task> CallbackFunc { get; private set; }

        public DeviceStatusCallback(IMediator mediator, ILogger<DeviceStatusCallback> logger)
        {
            CallbackFunc = async (int pid, byte[] info) =>
            {
                await CallbackFunction(pid, info);
            };
            _mediator = mediator;
            _logger = logger;
        }

        [Obsolete("Callbacks are handley fully in BGS")]
        public async Task CallbackFunction(int pid, byte[] info)
        {
            // Any other length throws before anything is published.
            if (info.Length != 8)
            {
                throw new ArgumentException("length of infoarray is not 8");
            }
            //Device Status Changed
            if (info[0] == 230)
            {
                // Any nonzero fifth byte counts as connected, and zero counts as disconnected.
                var connectionStatusCode = info[4] > 0 ? (int)ConnectionStatus.Connected : (int)ConnectionStatus.Disconnected;
                await _mediator.Publish(new DeviceConnnectionChangedNotification((ConnectionStatus)connectionStatusCode, PidConverter.PidIntToString(pid, true)));
            }
            //Keys pressed or released
            if (info[0] == 3)
            {
                // The third byte selects the report kind; the three listed values and any value
                // not listed produce no notification.
                switch (info[2])
                {
                    case 176:   // B0
                    case 208:   // D0
                    case 238:   // EE
                        break;

                    case 241:   // F1
                        // Only reports whose sixth byte equals ButtonReleasedCode are published,
                        // carrying the fifth byte as the button state and the fourth as the button
                        // id.
                        if (info[5] == DeviceStatusCallback.ButtonReleasedCode)
                        {    
                            var buttonState = info[4]; //release
                            var buttonId = info[3];

                            await _mediator.Publish(new KeyAssignmentCallbackNotification(pid, buttonState, buttonId));
                        }
                        break;

                    //Profile changes from MouseMAx
                    case 32:   // 20
                        {

                            // The fourth byte is shifted down by one: a value of 3 publishes
                            // setting id 2, and 0 would publish -1.
                            var newSettingId = info[3] - 1;
                            await _mediator.Publish(new ProfileChangedNotification(PidConverter.PidIntToString(pid, true), newSettingId));

                            break;
                        }

                }
            }
        }
        public void Dispose()
        {
            // Other callbacks are intentionally left in there as they
            // will get cleaned up with all the application.
            CallbackFunc = null;
            GC.SuppressFinalize(this);
        }
    }
}
