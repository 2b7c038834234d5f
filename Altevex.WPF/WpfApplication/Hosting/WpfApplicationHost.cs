/*
 * Runs a WPF application inside a generic host. The constructor starts a background STA thread
 * that sets up a dispatcher synchronization context and then waits. StartAsync releases it through
 * the shared reset event, and the thread then runs the application context. When the application
 * returns, the thread optionally asks the host to stop. StopAsync stops the application only if it
 * is running.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Altevex.WPF.WpfApplication.Hosting
{
    public class WpfApplicationHost : IHostedService
    {
        private readonly IWpfApplicationContext _context;
        private readonly IHostApplicationLifetime _host;
        private readonly ILogger<WpfApplicationHost> _logger;
        /// <summary>
        /// Starts unsignaled, so the UI thread cannot start the application until StartAsync calls
        /// Set.
        /// </summary>
        private readonly ManualResetEvent _uiThreadSynchronization = new ManualResetEvent(false);

        public WpfApplicationHost(IWpfApplicationContext context, IHostApplicationLifetime host, ILogger<WpfApplicationHost> logger)
        {
            _context = context;
            _host = host;
            _logger = logger;


            // IsBackground lets the process exit without waiting for this thread.
            var uiThread = new Thread(StartUiApplication)
            {
                IsBackground = true
            };
            // WPF requires an STA thread, and the apartment state must be set before Start.
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.Start();
        }

        private void StartUiApplication(object obj)
        {
            _logger.LogInformation("Starting UI thread.");
            // Installing the dispatcher context on this thread lets code here post work back to
            // the UI dispatcher.
            SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext(System.Windows.Threading.Dispatcher.CurrentDispatcher));

            // Blocks until the host calls StartAsync; if StartAsync never runs, the application
            // never starts.
            _uiThreadSynchronization.WaitOne();

            _logger.LogInformation("Starting WPF application.");

            try
            {
                _context.StartApplication();
            }
            catch (Exception e)
            {
                // Startup or run exceptions are logged and not rethrown, so the steps below still
                // run.
                _logger.LogError("Application exploded.");
                _logger.LogError(e, e.Message);
            }

            _logger.LogInformation("app.Run() returned, ending UI thread execution");

            // With propagation on, the host is stopped once the WPF application ends, including
            // after a logged failure.
            if (_context.PropagateLifetimeToHost)
            {
                _logger.LogInformation("Requesting application termination.");
                _host.StopApplication();
            }
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            // The null-conditional checks treat a missing context or dispatcher as not shut down.
            if (_context?.Dispatcher?.HasShutdownStarted == true || _context?.Dispatcher?.HasShutdownFinished == true)
                throw new InvalidOperationException("A terminated WPF application cannot be restarted.");
            _logger.LogInformation("Starting WPF application host.");
            // Cancellation is checked before Set, so a cancelled start never releases the UI
            // thread.
            cancellationToken.ThrowIfCancellationRequested();
            _uiThreadSynchronization.Set();
            return Task.CompletedTask;
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            // Returns early with only a warning when the application is not running, so repeated
            // stops do nothing.
            if (!_context.ApplicationIsRunning)
            {
                _logger.LogWarning(
                    "Attempted to stop hosted service while application not running.");
                return;
            }

            try
            {
                _logger.LogInformation(
                    "Shutting down WPF Application.");
                _context.StopApplication();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error occured on WPF shutdown attempt.");
            }

            // Throws TaskCanceledException if the token is already cancelled, after the stop
            // attempt.
            await Task.Delay(1, cancellationToken);
        }
    }
}
