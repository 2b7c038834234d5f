using System.Windows;
using Altevex.Controls.Atoms.TabNav;

namespace Altevex.Controls.Molecules.TabNav
{
    /// <summary>
    /// EventArgs skinned for the NavItemChanged event.
    /// </summary>
    public class NavItemChangedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Read-only after construction, so handlers all see the same tab for one raised event.
        /// </summary>
        private readonly TabNavItem _tabNavItem;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="NavItemChangedEventArgs"/> class.
        /// </summary>
        /// <param name="routedEvent">Event ID.</param>
        /// <param name="tabNavItem">Tab that is changed.</param>
        public NavItemChangedEventArgs(RoutedEvent routedEvent, TabNavItem tabNavItem) :
            base(routedEvent)
        {
            _tabNavItem = tabNavItem;
        }

        /// <summary>
        /// Gets the tab nav item.
        /// </summary>
        public TabNavItem TabNavItem
        {
            get
            {
                return _tabNavItem;
            }
        }
    }
}
