using System;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Utilities;

/// <summary>
/// Runs an operation until one attempt completes without throwing or the attempts run out, waiting
/// between attempts.
/// </summary>
public class RetryOperation<T>
{
    private readonly Func<Task<T>> _operation;
    private readonly int _attempts;
    private readonly TimeSpan _waitDuration;

    public RetryOperation(Func<Task<T>> operation, int attempts, TimeSpan waitDuration)
    {
        _operation = operation;
        _attempts = attempts;
        _waitDuration = waitDuration;
    }

    /// <summary>
    /// Returns the result of the first attempt that succeeds. When every attempt throws, an
    /// InvalidOperationException is thrown with the last attempt's exception as its inner
    /// exception.
    /// </summary>
    public async Task<T> RunUntilTimeout()
    {
        Exception lastError = null;
        for (var attempt = 0; attempt < _attempts; attempt++)
        {
            if (attempt > 0)
            {
                await Task.Delay(_waitDuration).ConfigureAwait(false);
            }

            try
            {
                return await _operation().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                lastError = e;
            }
        }

        throw new InvalidOperationException($"The operation failed after {_attempts} attempt(s).", lastError);
    }
}
