// Stand-in for Prism 8's Task Await extensions (package not served here): only the overloads the WPF program calls.
namespace System.Threading.Tasks
{
    /// <summary>
    /// Fire-and-forget awaiting of a task from synchronous code: the caller goes on at once,
    /// and the callbacks run when the task ends (on the caller's context only when
    /// configureAwait is true). An exception, also one of the completed callback, goes to the error callback, or,
    /// without one, is dropped.
    /// </summary>
    public static class TaskExtensions
    {
        public static void Await(this Task task) => task.Await(false);

        /// <param name="configureAwait">True to run what follows on the caller's context.</param>
        public static async void Await(this Task task, bool configureAwait)
        {
            try
            {
                await task.ConfigureAwait(configureAwait);
            }
            catch (Exception)
            {
            }
        }

        public static async void Await(this Task task, Action<Exception> errorCallback)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                errorCallback?.Invoke(ex);
            }
        }

        public static async void Await<T>(this Task<T> task, Action<T> completedCallback, Action<Exception> errorCallback)
        {
            try
            {
                var result = await task.ConfigureAwait(false);
                completedCallback?.Invoke(result);
            }
            catch (Exception ex)
            {
                errorCallback?.Invoke(ex);
            }
        }
    }
}
