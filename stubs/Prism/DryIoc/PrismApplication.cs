// Stand-in for Prism 8's Prism.DryIoc.PrismApplication (package not served here): only the members the WPF program calls.
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;

namespace Prism.DryIoc
{
    /// <summary>
    /// An application started by Prism. On start-up it makes the container extension, registers
    /// Prism's services (an event aggregator unless the container has one, and the region
    /// manager) and the application's types, makes the shell, attaches the region manager to it and calls
    /// <see cref="OnInitialized"/>, which shows the shell.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        private IContainerExtension _containerExtension;
        private Window _shell;

        /// <summary>The container, once start-up has made it.</summary>
        public IContainerProvider Container => _containerExtension;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            _containerExtension = CreateContainerExtension();
            RegisterRequiredTypes(_containerExtension);
            RegisterTypes(_containerExtension);

            _shell = CreateShell();
            if (_shell != null)
            {
                // Its change callback joins the region hosts made so far (RegionManager.UpdateRegions).
                RegionManager.SetRegionManager(_shell, _containerExtension.Resolve<IRegionManager>());
                MainWindow = _shell;
            }

            OnInitialized();
        }

        /// <summary>A container of Prism's own; override to wrap another.</summary>
        protected virtual IContainerExtension CreateContainerExtension() => new DryIocContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract Window CreateShell();

        /// <summary>Shows the shell.</summary>
        protected virtual void OnInitialized() => _shell?.Show();

        private static void RegisterRequiredTypes(IContainerExtension containerExtension)
        {
            // One aggregator for the whole program: the host's, when its container already has
            // one, else one made here, on the UI thread, so UI-thread subscribers are posted to
            // its dispatcher.
            if (!(containerExtension is DryIocContainerExtension dryIoc && dryIoc.Instance.GetService(typeof(IEventAggregator)) != null))
                containerExtension.RegisterInstance(typeof(IEventAggregator), new EventAggregator());
            containerExtension.RegisterInstance(typeof(IRegionManager),
                new RegionManager(containerExtension, containerExtension as INavigationTargets));
        }
    }
}
