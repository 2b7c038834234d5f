/*
 * Calls an asynchronous boolean operation repeatedly, waiting a fixed time after each false
 * result, until it succeeds or the attempt limit is reached.
 */
using System;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.FirmwareUpdate
{
    public class RetryOperation
    {
        private Func<Task<bool>> _action;
        private readonly int _retryCount;
        private readonly TimeSpan _waitDuration;
        public RetryOperation(Func<Task<bool>> action, int retryCount, TimeSpan waitDuration)
        {
            _action = action;
            _retryCount = retryCount;
            _waitDuration = waitDuration;
        }

        public  async Task<bool> RunUntilTimeout()
        {
            // Example: with retryCount 3 and a one-second wait, the action runs at most three
            // times. A delay also follows the last failure, so about three seconds pass before
            // false is returned. A retryCount of zero or less returns false without calling the
            // action.
            for (var retry = 0; retry < _retryCount; retry++)
            {
                var result = await _action.Invoke().ConfigureAwait(false);
                if (result)
                {
                    return result;
                }
                await Task.Delay(_waitDuration).ConfigureAwait(false);
            }

            return false;
        }
    }
}
