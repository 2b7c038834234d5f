/*
 * Starts a Prism WPF application that can take its services and DryIoc container from an external
 * host. The host sets ServiceProvider before startup. CreateContainerExtension then builds Prism's
 * container from the host's DryIoc container, and OnInitialized resolves telemetry, logging and
 * version services from the host provider, logs the version and fills five regions with their
 * first pages. Unhandled exceptions from the dispatcher and the app domain are logged and sent to
 * telemetry, and dispatcher exceptions also ask the host to stop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Altevex.WPF.Abstractions;
using Altevex.WPF.Shell;
using Altevex.WPF.WpfApplication;
using Altevex.AltevexApplication.Abstractions;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Regions;

namespace Altevex.WPF
{
  public partial class App : PrismApplication, IHostServiceProviderAware
    {
        /// <summary>
        /// Assigned only through ServiceProvider; CreateContainerExtension, OnInitialized and
        /// HandleDispatcherException all read it.
        /// </summary>
        private IServiceProvider                 _hostServiceProvider;
        private TelemetryClient                  _telemetry;
        private ILogger<App>                     _logger;
        private IApplicationVersionProvider      _versionProvider;

        public IServiceProvider ServiceProvider
            { set { _hostServiceProvider = value; } }

        public App()
        {
            InitializeComponent();
                        
            // Attaching the handlers in the constructor makes them active before OnInitialized
            // assigns the logger and telemetry fields they use.
            Application.Current.DispatcherUnhandledException += HandleDispatcherException;
            AppDomain.CurrentDomain.UnhandledException       += HandleCurrentDomainException;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);       
            // Overriding the default on the base Control type turns tab stops off for every
            // control that does not set IsTabStop itself.
            Control.IsTabStopProperty.OverrideMetadata(typeof(Control), new FrameworkPropertyMetadata(false));
        }
        
        protected override Window CreateShell()
            => Container.Resolve<MainWindow>();

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            WpfApplication.ApplicationConfiguration.PrismRegistrations.RegisterPagesForNavigation(containerRegistry);
        }

        protected override void OnInitialized()
        {
            // GetRequiredService throws if a service is not registered, and these calls also need
            // ServiceProvider to have been set beforehand.
            _telemetry                  = _hostServiceProvider.GetRequiredService<TelemetryClient>();
            _logger                     = _hostServiceProvider.GetRequiredService<ILogger<App>>();
            _versionProvider            = _hostServiceProvider.GetRequiredService<IApplicationVersionProvider>();

            _logger.LogInformation("Altevex version: " + _versionProvider.GetApplicationVersion());

            var regionManager = Container.Resolve<IRegionManager>();
            NavigateToInitialState(regionManager);
            base.OnInitialized();
        }

        /// <summary>
        /// With a host provider present, Prism wraps the host's DryIoc container instead of
        /// creating its own; without one it falls back to Prism's default container.
        /// </summary>
        protected override IContainerExtension CreateContainerExtension() => 
            _hostServiceProvider != null 
            ? new DryIocContainerExtension(_hostServiceProvider.GetService<DryIoc.IContainer>())   // Hook in the .NET Core ServiceCollection System
            : base.CreateContainerExtension();

        private static void NavigateToInitialState(IRegionManager regionManager)
        {
            // Views are keyed by their class names through nameof, so these keys follow any rename
            // of the page classes.
            regionManager.RequestNavigate("MainRegion", nameof(Pages.StageDisplay));
            regionManager.RequestNavigate("OverlayRegion", nameof(Pages.EmptyPage));
            regionManager.RequestNavigate("NavigationBarRegion", nameof(Pages.StageNavigation));
            regionManager.RequestNavigate("NotificationBarRegion", nameof(Pages.NotificationBar));
            regionManager.RequestNavigate("DeviceRegion", nameof(Pages.Wpf3DControl));
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Flushing before base.OnExit sends buffered telemetry while the process is still
            // running.
            _telemetry.Flush();
            _logger.LogDebug($"Closing application, exit code {e.ApplicationExitCode}");
            base.OnExit(e);
        }

        private void HandleDispatcherException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            LogUnhandledException(e.Exception);
            // GetService returns null when no host lifetime is registered, and the ?. then skips
            // the stop request; e.Handled is left false.
            _hostServiceProvider.GetService<IHostApplicationLifetime>()?.StopApplication();
        }

        private void HandleCurrentDomainException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so the as cast gives null when the thrown object
            // is not an Exception.
            LogUnhandledException(e.ExceptionObject as Exception);
        }

        private void LogUnhandledException(System.Exception ex)
        {
            _logger.LogError(ex, "UI Application terminated unexpectedly.");
            _telemetry.TrackException(ex);
            _telemetry.Flush();

            // Blocks the calling thread for one second after the flush, giving telemetry time to
            // go out before the process can end.
            System.Threading.Thread.Sleep(1000);
        }
    }
}
