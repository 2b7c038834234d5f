/*
 * Exposes a delegate that forwards platform log messages, with a process id, text and length, to
 * an ILogger. The constructor sets the delegate and Dispose clears it.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Altevex.SharedCore.CommonServices
{
    public class DeviceLoggingCallback : IDisposable
    {
        private readonly ILogger<DeviceLoggingCallback> _logger;

        public DeviceLoggingCallback(ILogger<DeviceLoggingCallback> logger)
        {
            _logger = logger;

            CallbackFunction = (pid, msg , len) => CallbackMethod(pid, msg , len);
        }
        public Action<int, string, int>? CallbackFunction { get; private set; }


        public void CallbackMethod(int pid, string message, int len)
        {
            var msg = $"From platform dll for {pid}: {message}";

            // A message containing "exception" in any letter case is logged as an error; every
            // other message is logged as information.
            if (message.Contains("exception", StringComparison.InvariantCultureIgnoreCase))
            {
                _logger.LogError(msg);
            }
            else
            {
                _logger.LogInformation(msg);
            }
        }

        public void Dispose()
        {
            CallbackFunction = null;

            GC.SuppressFinalize(this);
        }
    }
}
