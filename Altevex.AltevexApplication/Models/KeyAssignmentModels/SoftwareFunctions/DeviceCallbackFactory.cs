/*
 * Keeps one DeviceCallback per device pid and hands out its delegate, so repeated requests for a
 * pid reuse the same decoder. RemoveCallback drops an entry without disposing it, and a later
 * request for that pid builds a new one.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.CoreEvents;
using Altevex.SharedCore.Abstractions;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.Models.KeyAssignmentModels.SoftwareFunctions
{
    public class DeviceCallbackFactory : IDeviceCallbackFactory
    {
        private IMediator _mediator;
        private ILogger<DeviceCallback> _logger;

        ConcurrentDictionary<int, DeviceCallback> _callbacks = new ConcurrentDictionary<int, DeviceCallback>();

        private object _lock = new object();

        public DeviceCallbackFactory(IMediator mediator, ILogger<DeviceCallback> logger)
        {
            _mediator = mediator;
            _logger = logger;
        }

        public Func<int, byte[], Task> GetOrCreateCallbackFunc(int pid)
        {
            // A hit returns at once. On a miss GetOrAdd settles races, so concurrent callers for
            // one pid all get the stored instance.
            if (_callbacks.TryGetValue(pid, out var callback) == false)
            {
                var newcallback = new DeviceCallback(_mediator, _logger);
                callback = _callbacks.GetOrAdd(pid, newcallback);

                // The instance created by a caller that lost the race is disposed, because only
                // the stored one is ever handed out.
                if (newcallback != callback)
                {
                    newcallback.Dispose();
                    _logger.LogInformation("Disposed DeviceCallback");
                }
            }

            return callback.CallbackFunc;
        }
        public bool RemoveCallback(int pid)
        {
            // Returns false when the pid has no entry, or when another caller removes it first.
            if (_callbacks.TryGetValue(pid, out var callback))
            {
                bool removed = false;

                lock (_lock)
                {
                    removed = _callbacks.TryRemove(pid, out var devicecallback);
                }

                return removed;
            }

            return false;
        }
    }
}
