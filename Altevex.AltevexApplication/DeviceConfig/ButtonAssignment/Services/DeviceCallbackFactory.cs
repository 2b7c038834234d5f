/*
 * Keeps one status callback and one logging callback per device pid and hands out their delegates,
 * creating them on first request. Both Get methods read the concurrent dictionaries without
 * locking and fall back to GetOrAdd, so concurrent first calls for the same pid end up sharing one
 * stored instance. RemoveCallback drops both entries for a pid, and later Get calls then build
 * fresh callbacks.
 */
using System;
using System.Collections.Concurrent;
using MediatR;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.CommonServices;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Services
{
    public class DeviceCallbackFactory : IDeviceCallbackFactory
    {
        private IMediator _mediator;
        private ILogger<DeviceStatusCallback> _statusLogger;
        private ILogger<DeviceLoggingCallback> _loggingLogger;
        /// <summary>
        /// Keyed by pid; every caller gets the delegate of the stored instance, so repeated calls
        /// for one pid return the same delegate.
        /// </summary>
        private ConcurrentDictionary<int, DeviceStatusCallback> _statusCallbacks = new ConcurrentDictionary<int, DeviceStatusCallback>();
        private ConcurrentDictionary<int, DeviceLoggingCallback> _loggingCallbacks = new ConcurrentDictionary<int, DeviceLoggingCallback>();
        /// <summary>
        /// Taken only around the removals in RemoveCallback; the Get methods do not use it.
        /// </summary>
        private object _lock = new object();

        public DeviceCallbackFactory(
            IMediator mediator,
            ILogger<DeviceStatusCallback> statusLogger,
            ILogger<DeviceLoggingCallback> loggingLogger)
        {
            _mediator = mediator;
            _statusLogger = statusLogger;
            _loggingLogger = loggingLogger;
        }

        public Func<int, byte[], System.Threading.Tasks.Task> GetOrCreateStatusCallbackFunc(int pid)
        {
            if (!_statusCallbacks.TryGetValue(pid, out var deviceStatusCallback))
            {
                var newCallback = new DeviceStatusCallback(_mediator, _statusLogger);
                // GetOrAdd returns whichever instance was stored first, which may not be
                // newCallback if another thread added one after the TryGetValue miss.
                deviceStatusCallback = _statusCallbacks.GetOrAdd(pid, newCallback);

                //Another thread has already added it
                if (newCallback != deviceStatusCallback)
                {
                    // The losing instance is never stored, so it is disposed here and only the
                    // stored instance's delegate is returned.
                    newCallback.Dispose();
                    _statusLogger.LogInformation("Disposed DeviceCallback");
                }
            }
            return deviceStatusCallback.CallbackFunc;
        }

        public Action<int, string, int> GetOrCreateLoggingCallbackFunc(int pid)
        {
            if (!_loggingCallbacks.TryGetValue(pid, out var loggingCallback))
            {
                loggingCallback = new DeviceLoggingCallback(_loggingLogger);
                // Unlike the status path, a losing logging instance is simply discarded.
                loggingCallback = _loggingCallbacks.GetOrAdd(pid, loggingCallback);
            }
            return loggingCallback.CallbackFunction;
        }

        public bool RemoveCallback(int pid)
        {
            var statusCallbackStatus = false;
            // Starts true so that a pid without a logging callback does not make the result false.
            // The status flag starts false, so the result is true only if a status callback was
            // found and removed; a pid with only a logging callback returns false.
            var loggingCallbackStatus = true;

            //Remove StatusCallback
            if (_statusCallbacks.TryGetValue(pid, out var statusCallback))
            {
                lock (_lock)
                {
                    statusCallbackStatus = _statusCallbacks.TryRemove(pid, out statusCallback);
                }
            }

            if (_loggingCallbacks.TryGetValue(pid, out var loggingCallback))
            {
                lock (_lock)
                {
                    loggingCallbackStatus = _loggingCallbacks.TryRemove(pid, out loggingCallback);
                }

            }
            return loggingCallbackStatus && statusCallbackStatus;
        }
    }
}
