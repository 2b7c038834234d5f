// Stand-in for Prism 8's Prism.Regions (package not served here): only the members the WPF program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions
{
    /// <summary>Knows the regions and navigates them.</summary>
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        /// <summary>Shows in the region the view registered for navigation under <paramref name="source"/> (a name, with an optional query).</summary>
        void RequestNavigate(string regionName, string source);

        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);
    }

    /// <summary>
    /// The region manager. A ContentControl becomes a region through the RegionName attached
    /// property; it joins the region manager attached to the shell (the application's one).
    /// A navigation requested before its region exists is carried out when the region appears.
    /// Navigation runs on the UI thread.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        /// <summary>Makes the ContentControl it is set on the region of that name.</summary>
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        /// <summary>The region manager of an element tree (set on the shell).</summary>
        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null, OnRegionManagerChanged));

        private static readonly object Sync = new object();
        private static readonly List<(WeakReference<ContentControl> Host, string Name)> PendingHosts = new List<(WeakReference<ContentControl>, string)>();
        private static RegionManager _applicationRegionManager;

        private readonly IContainerProvider _container;
        private readonly INavigationTargets _navigationTargets;
        private readonly RegionCollection _regions = new RegionCollection();
        private readonly Dictionary<string, List<(string Source, NavigationParameters Parameters)>> _pendingNavigations =
            new Dictionary<string, List<(string, NavigationParameters)>>();

        internal RegionManager(IContainerProvider container, INavigationTargets navigationTargets)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
            _navigationTargets = navigationTargets;
        }

        public IRegionCollection Regions => _regions;

        public static string GetRegionName(DependencyObject element) => (string)element.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject element, string value) => element.SetValue(RegionNameProperty, value);

        public static IRegionManager GetRegionManager(DependencyObject element) => (IRegionManager)element.GetValue(RegionManagerProperty);

        public static void SetRegionManager(DependencyObject element, IRegionManager value) => element.SetValue(RegionManagerProperty, value);

        /// <summary>Joins the region hosts made so far to the application's region manager.</summary>
        public static void UpdateRegions()
        {
            List<(ContentControl Host, string Name)> ready;
            RegionManager manager;
            lock (Sync)
            {
                manager = _applicationRegionManager;
                if (manager == null)
                    return;
                ready = new List<(ContentControl, string)>();
                foreach (var (hostReference, name) in PendingHosts)
                {
                    if (hostReference.TryGetTarget(out var host))
                        ready.Add((host, name));
                }
                PendingHosts.Clear();
            }

            foreach (var (host, name) in ready)
                manager.AttachRegionHost(name, host);
        }

        public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, source, null);

        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
        {
            if (regionName == null)
                throw new ArgumentNullException(nameof(regionName));
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(() => RequestNavigate(regionName, source, navigationParameters));
                return;
            }

            var region = _regions.Find(regionName);
            // Prism's RegionManager does not hold such a request: it reports a failed navigation
            // to the callback when no region of that name exists. Here the request is queued per
            // region name, in request order, and replayed by AttachRegionHost.
            if (region == null || !region.HasHost)
            {
                if (!_pendingNavigations.TryGetValue(regionName, out var pending))
                    _pendingNavigations[regionName] = pending = new List<(string, NavigationParameters)>();
                pending.Add((source, navigationParameters));
                return;
            }

            region.NavigationService.RequestNavigate(source, navigationParameters);
        }

        private void AttachRegionHost(string name, ContentControl host)
        {
            var region = _regions.Find(name);
            if (region == null)
            {
                region = new Region(name, _container, _navigationTargets);
                _regions.Add(region);
            }
            region.AttachHost(host);

            if (_pendingNavigations.TryGetValue(name, out var pending))
            {
                _pendingNavigations.Remove(name);
                foreach (var (source, parameters) in pending)
                    region.NavigationService.RequestNavigate(source, parameters);
            }
        }

        private static void OnRegionNameChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(element) || !(e.NewValue is string name))
                return;
            // Prism's region adapters also let an ItemsControl or a Selector host a region. This
            // stub accepts only a ContentControl and throws for anything else.
            if (!(element is ContentControl host))
                throw new InvalidOperationException($"Region '{name}': only a ContentControl can host a region, not a {element.GetType()}.");

            lock (Sync)
                PendingHosts.Add((new WeakReference<ContentControl>(host), name));
            UpdateRegions();
        }

        private static void OnRegionManagerChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (!(e.NewValue is RegionManager manager))
                return;
            lock (Sync)
                _applicationRegionManager ??= manager;
            UpdateRegions();
        }

        private sealed class RegionCollection : IRegionCollection
        {
            private readonly List<Region> _regions = new List<Region>();

            public Region Find(string name) => _regions.FirstOrDefault(r => r.Name == name);

            public void Add(Region region) => _regions.Add(region);

            public IEnumerator<IRegion> GetEnumerator() => _regions.Cast<IRegion>().ToList().GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
