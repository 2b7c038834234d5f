// Stand-in for Prism 8's Prism.Regions (package not served here): only the members the WPF program calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions
{
    /// <summary>A named place in the UI that shows one view at a time.</summary>
    public interface IRegion
    {
        string Name { get; }

        IRegionNavigationService NavigationService { get; }
    }

    /// <summary>Navigates a region.</summary>
    public interface IRegionNavigationService
    {
        /// <summary>Raised after a navigation of the region has finished.</summary>
        event EventHandler<RegionNavigationEventArgs> Navigated;
    }

    /// <summary>The regions of a region manager.</summary>
    public interface IRegionCollection : IEnumerable<IRegion>
    {
    }

    /// <summary>
    /// A region whose host is a <see cref="ContentControl"/>: the active view is its Content.
    /// Views navigated to stay in the region, so a view (or view model) whose
    /// IsNavigationTarget returns true is shown again instead of a new one.
    /// </summary>
    internal sealed class Region : IRegion
    {
        private readonly List<object> _views = new List<object>();
        private ContentControl _host;

        public Region(string name, IContainerProvider container, INavigationTargets navigationTargets)
        {
            Name = name;
            NavigationService = new RegionNavigationService(this, container, navigationTargets);
        }

        public string Name { get; }

        IRegionNavigationService IRegion.NavigationService => NavigationService;

        public RegionNavigationService NavigationService { get; }

        public bool HasHost => _host != null;

        public object ActiveView { get; private set; }

        public IReadOnlyList<object> Views => _views;

        /// <summary>
        /// Shows the region in <paramref name="host"/>. A new host control (its view was made
        /// again) starts empty: the views of the old one are dropped.
        /// </summary>
        public void AttachHost(ContentControl host)
        {
            if (ReferenceEquals(_host, host))
                return;

            if (_host != null)
            {
                if (ReferenceEquals(_host.Content, ActiveView))
                    _host.Content = null;
                _views.Clear();
                ActiveView = null;
            }
            _host = host;
        }

        public void Activate(object view)
        {
            if (!_views.Contains(view))
                _views.Add(view);
            ActiveView = view;
            if (_host != null)
                _host.Content = view;
        }
    }

    /// <summary>
    /// Finds or makes the view registered for navigation under the requested name, gives it
    /// its view model by the naming convention (the view's full name + "ViewModel", made from the
    /// container) unless its DataContext is set, and tells <see cref="INavigationAware"/> views
    /// and view models about the navigation.
    /// </summary>
    internal sealed class RegionNavigationService : IRegionNavigationService
    {
        private readonly Region _region;
        private readonly IContainerProvider _container;
        private readonly INavigationTargets _navigationTargets;

        public RegionNavigationService(Region region, IContainerProvider container, INavigationTargets navigationTargets)
        {
            _region = region;
            _container = container;
            _navigationTargets = navigationTargets;
        }

        public event EventHandler<RegionNavigationEventArgs> Navigated;

        public void RequestNavigate(string source, NavigationParameters navigationParameters)
        {
            var parameters = new NavigationParameters();
            if (navigationParameters != null)
            {
                foreach (var parameter in navigationParameters)
                    parameters.Add(parameter.Key, parameter.Value);
            }

            var context = new NavigationContext(this, new Uri(source, UriKind.RelativeOrAbsolute), parameters);
            var targetType = _navigationTargets?.FindNavigationTarget(source);

            var view = _region.Views.FirstOrDefault(v =>
                    (v.GetType() == targetType || v.GetType().Name == source || v.GetType().FullName == source) &&
                    IsNavigationTarget(v, context))
                ?? CreateView(source, targetType);
            if (view == null)
                return;

            var previous = _region.ActiveView;
            if (previous != null)
                ForViewAndViewModel(previous, aware => aware.OnNavigatedFrom(context));

            _region.Activate(view);
            ForViewAndViewModel(view, aware => aware.OnNavigatedTo(context));
            Navigated?.Invoke(this, new RegionNavigationEventArgs(context));
        }

        private object CreateView(string targetName, Type targetType)
        {
            if (targetType == null)
            {
                Trace.TraceError($"Navigation of region '{_region.Name}' to '{targetName}' failed: nothing is registered for navigation under that name.");
                return null;
            }

            var view = _container.Resolve(targetType);
            if (view is FrameworkElement element &&
                element.ReadLocalValue(FrameworkElement.DataContextProperty) == DependencyProperty.UnsetValue)
            {
                var viewModelType = targetType.Assembly.GetType(targetType.FullName + "ViewModel");
                if (viewModelType != null)
                    element.DataContext = _container.Resolve(viewModelType);
            }
            return view;
        }

        /// <summary>The view decides, else its view model; a view with neither is reused.</summary>
        private static bool IsNavigationTarget(object view, NavigationContext context)
        {
            if (view is INavigationAware viewAware)
                return viewAware.IsNavigationTarget(context);
            if (view is FrameworkElement element && element.DataContext is INavigationAware viewModelAware)
                return viewModelAware.IsNavigationTarget(context);
            return true;
        }

        private static void ForViewAndViewModel(object view, Action<INavigationAware> action)
        {
            if (view is INavigationAware viewAware)
                action(viewAware);
            if (view is FrameworkElement element && element.DataContext is INavigationAware viewModelAware &&
                !ReferenceEquals(viewModelAware, view))
                action(viewModelAware);
        }
    }
}
