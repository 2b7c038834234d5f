/*
 * Hands out per-pid callback delegates for device status and device logging. Each callback object
 * is created once and cached by pid, so repeated requests for the same pid return the same
 * delegate. Status callbacks are built with the two event channel writers, so device payloads
 * passed to them end up as events on those channels. A single lock serialises creation and removal
 * across both caches.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.DeviceCallback.Events;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.CommonServices;
using Altevex.SharedCore.Messaging.Channels;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.DeviceCallback
{
    public class DeviceCallbackFactory : IDeviceCallbackFactory
    {
        private ILogger<DeviceStatusCallback> _statusLogger;
        private ILogger<DeviceLoggingCallback> _loggingLogger;
        private ConcurrentDictionary<int, DeviceStatusCallback> _statusCallbacks = new ConcurrentDictionary<int, DeviceStatusCallback>();
        private ConcurrentDictionary<int, DeviceLoggingCallback> _loggingCallbacks = new ConcurrentDictionary<int, DeviceLoggingCallback>();
        private ICommandChannelWriter<DeviceCallbackEvent> _deviceCallbackChannel;
        private ICommandChannelWriter<DeviceStatusChangedEvent> _deviceStatusChannel;

        private object _lock = new object();

        public DeviceCallbackFactory(IMediator mediator, ILogger<DeviceStatusCallback> statusLogger, ICommandChannelWriter<DeviceCallbackEvent> deviceCallbackChannel, ICommandChannelWriter<DeviceStatusChangedEvent> deviceStatusChannel, ILogger<DeviceLoggingCallback> loggingLogger)
        {
            _statusLogger = statusLogger;
            _loggingLogger = loggingLogger;
            _deviceCallbackChannel = deviceCallbackChannel;
            _deviceStatusChannel = deviceStatusChannel;
        }

        public Func<int, byte[], Task> GetOrCreateStatusCallbackFunc(int pid)
        {
            // The lock makes the check and the creation one atomic step. Two concurrent callers
            // for a new pid therefore get the same callback, instead of one building an object
            // that GetOrAdd would then discard.
            lock (_lock)
            {
                if (!_statusCallbacks.TryGetValue(pid, out var callback))
                {
                   
                    var deviceStatusCallback = new DeviceStatusCallback(_deviceCallbackChannel, _deviceStatusChannel, _statusLogger);

                    callback = _statusCallbacks.GetOrAdd(pid, deviceStatusCallback);
                }

                return callback.CallbackFunc;
            }
        }

        public Action<int, string, int> GetOrCreateLoggingCallbackFunc(int pid)
        {
            lock (_lock)
            {
                if (!_loggingCallbacks.TryGetValue(pid, out var callback))
                {

                    var loggingCallback = new DeviceLoggingCallback(_loggingLogger);

                    callback = _loggingCallbacks.GetOrAdd(pid, loggingCallback);
                }

                return callback.CallbackFunction;
            }
        }

        /// <summary>
        /// Returns true only when a status callback was removed and no logging callback was left
        /// behind. A pid with no status callback gives false, while a pid with no logging callback
        /// still counts that part as removed. Example: a pid registered only for status yields
        /// true; a pid registered only for logging yields false.
        /// </summary>
        public bool RemoveCallback(int pid)
        {
            var statusCallBackRemoved = false;
            var loggingCallbackRemoved = true;
            if (_statusCallbacks.TryGetValue(pid, out var statusCallback))
            {
                lock (_lock)
                {
                   statusCallBackRemoved =  _statusCallbacks.TryRemove(pid, out statusCallback);
                }
            }

            if (_loggingCallbacks.TryGetValue(pid, out var loggingCallback))
            {
                lock (_lock)
                {
                    loggingCallbackRemoved =  _loggingCallbacks.TryRemove(pid, out loggingCallback);
                }
            }

            return loggingCallbackRemoved && statusCallBackRemoved;
        }
    }
}
