/*
 * Decodes 8-byte device reports into MediatR notifications. CallbackFunc wraps CallbackFunction,
 * which branches on the first byte: one value reports a connection change, and another carries a
 * sub-code in the third byte for key-assignment presses or profile changes. Reports matching none
 * of these publish nothing.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.CoreEvents;
using Altevex.AltevexApplication.Messaging.Models;
using System;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.Models.KeyAssignmentModels.SoftwareFunctions
{
    public class DeviceCallback : IDisposable
    {
        public Func<int, byte[], Task> CallbackFunc { get; private set; }
        private IMediator _mediator;
        private ILogger<DeviceCallback> _logger;

        public const byte ButtonReleasedCode = 0x01;

        public DeviceCallback(IMediator mediator, ILogger<DeviceCallback> logger)
        {
            CallbackFunc = (async (pid, info) => await CallbackFunction(pid, info));
            _mediator = mediator;
            _logger = logger;
        }

        public async Task CallbackFunction(int pid, byte[] info)
        {
            // Any other length throws before a byte is read, so the fixed offsets below stay in
            // range.
            if (info.Length != 8)
            {
                throw new ArgumentException("length of infoarray is not 8");
            }

            if (info[0] == 0xE6)
            {
                // A nonzero fifth byte maps to enum value 0 and a zero byte maps to 1.
                ConnectionStatus status = (ConnectionStatus)(info[4] > 0 ? 0 : 1);

                await _mediator.Publish(new Altevex.AltevexApplication.CoreEvents.DeviceConnnectionChangedNotification(status, pid));
            }
            else if (info[0] == 0x03)
            {
                switch (info[2])
                {
                    case 0xF1:
                        // Only the release code publishes: info[5] = 0x01 publishes, and 0x00 is
                        // skipped.
                        if (info[5] != ButtonReleasedCode)
                            break;

                        var group = info[4];
                        var key = info[3];

                        await _mediator.Publish(new Messaging.Models.KeyAssignmentCallbackNotification(pid, group, key));
                        break;

                    case 0x20:
                        // The fourth byte is one-based: a value of 1 gives index 0, and 3 gives
                        // index 2.
                        var index = info[3] - 1;

                        await _mediator.Publish(new ProfileChangedNotification(pid, index));
                        break;
                }
            }
        }

        public void Dispose()
        {
            // After disposal CallbackFunc is null, so later callers of the property get no
            // delegate.
            CallbackFunc = null;
            GC.SuppressFinalize(this);
        }
    }
}
