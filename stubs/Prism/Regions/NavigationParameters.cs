// Stand-in for Prism 8's Prism.Regions (package not served here): only the members the WPF program calls.
using System;
using Prism.Common;

namespace Prism.Regions
{
    /// <summary>Parameters of a region navigation.</summary>
    public class NavigationParameters : ParametersBase
    {
        public NavigationParameters()
        {
        }
    }

    /// <summary>What a navigation is about: its target, parameters and navigation service.</summary>
    public class NavigationContext
    {
        internal NavigationContext(IRegionNavigationService navigationService, Uri uri, NavigationParameters parameters)
        {
            NavigationService = navigationService;
            Uri = uri;
            Parameters = parameters;
        }

        public IRegionNavigationService NavigationService { get; }

        /// <summary>The navigation target as requested (its name).</summary>
        public Uri Uri { get; }

        public NavigationParameters Parameters { get; }
    }

    /// <summary>A view or view model that takes part in region navigation.</summary>
    public interface INavigationAware
    {
        /// <summary>Called on the view now shown in the region.</summary>
        void OnNavigatedTo(NavigationContext navigationContext);

        /// <summary>True to be reused for this navigation instead of a new view.</summary>
        bool IsNavigationTarget(NavigationContext navigationContext);

        /// <summary>Called on the view the region navigates away from.</summary>
        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    /// <summary>A view or view model that tells whether it belongs in the navigation history.</summary>
    public interface IJournalAware
    {
        bool PersistInHistory();
    }

    /// <summary>Tells about a finished navigation.</summary>
    public class RegionNavigationEventArgs : EventArgs
    {
        public RegionNavigationEventArgs(NavigationContext navigationContext)
        {
            NavigationContext = navigationContext ?? throw new ArgumentNullException(nameof(navigationContext));
        }

        public NavigationContext NavigationContext { get; }

        /// <summary>The navigation target as requested.</summary>
        public Uri Uri => NavigationContext.Uri;
    }
}
