using System;
using System.Windows;
using System.Windows.Threading;
using Altevex.WPF.Abstractions;

namespace Altevex.WPF.WpfApplication.Hosting
{
    /// <summary>
    /// Runs one WPF application of type T. StartApplication creates and runs it on the calling
    /// (STA) thread and returns when it ends; StopApplication, called from any other thread, asks
    /// it to shut down through its dispatcher.
    /// </summary>
    public class WpfApplicationContext<T> : IWpfApplicationContext where T : Application, new()
    {
        private IServiceProvider _commonServiceProvider;
        private volatile bool _applicationIsRunning;

        public Application Application { get; private set; }

        public Dispatcher Dispatcher { get; private set; }

        public bool PropagateLifetimeToHost { get; set; }

        public ShutdownMode ShutdownMode { get; set; }

        public bool ApplicationIsRunning => _applicationIsRunning;

        /// <summary>
        /// Hands the host's service provider to the application when it is created, if the
        /// application takes one.
        /// </summary>
        public void UseCommonServiceProvider(IServiceProvider provider)
        {
            _commonServiceProvider = provider;
        }

        public void StartApplication()
        {
            var application = new T
            {
                ShutdownMode = ShutdownMode
            };

            // The application reads the provider while it starts, so it is set before Run.
            if (_commonServiceProvider != null && application is IHostServiceProviderAware serviceProviderAware)
            {
                serviceProviderAware.ServiceProvider = _commonServiceProvider;
            }

            Application = application;
            Dispatcher = application.Dispatcher;
            _applicationIsRunning = true;

            try
            {
                application.Run();
            }
            finally
            {
                _applicationIsRunning = false;
            }
        }

        public void StopApplication()
        {
            var dispatcher = Dispatcher;
            if (dispatcher == null || dispatcher.HasShutdownStarted)
            {
                return;
            }

            dispatcher.Invoke(() => Application.Shutdown());
        }
    }
}
