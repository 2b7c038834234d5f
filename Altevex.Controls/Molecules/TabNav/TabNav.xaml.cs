/*
 * Backs a tab navigation user control that shows a header and a collection of tab item models with
 * a chosen alignment. When a TabNavItem inside it raises Checked, the handler wraps that item in
 * NavItemChangedEventArgs. It then raises a bubbling NavItemChanged event from this control, so
 * parent views can react to tab selection through one event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Altevex.Controls.Atoms.TabNav;
using Altevex.Controls.Models.TabNav;

namespace Altevex.Controls.Molecules.TabNav
{
    /// <summary>
    /// Interaction logic for TabNav.xaml
    /// </summary>
    public partial class TabNav : UserControl
    {
        public TabNav()
        {
            InitializeComponent();
        }

        #region Public Properties
        /// <summary>
        /// Item models arrive as IEnumerable&lt;TabNavItemModel&gt;. This class never enumerates
        /// them itself.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register("Items", typeof(IEnumerable<TabNavItemModel>), typeof(TabNav));

        public IEnumerable<TabNavItemModel> Items
        {
            get { return (IEnumerable<TabNavItemModel>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        /// <summary>
        /// No metadata is passed, so an unset alignment is the enum's zero value.
        /// </summary>
        public static readonly DependencyProperty TabNavAlignmentProperty =
            DependencyProperty.Register("TabNavAlignment", typeof(TabNavAlignment), typeof(TabNav));
        public TabNavAlignment TabNavAlignment
        {
            get { return (TabNavAlignment)GetValue(TabNavAlignmentProperty); }
            set { SetValue(TabNavAlignmentProperty, value); }
        }
        /// <summary>
        /// Header falls back to the string "KEY LAYER" when it is never set.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(String), typeof(TabNav),new PropertyMetadata("KEY LAYER"));
        public String Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        #endregion


        #region Events
        public static readonly RoutedEvent NavItemChangedEvent = EventManager.RegisterRoutedEvent(
        "NavItemChanged", RoutingStrategy.Bubble, typeof(NavItemChangedEventHandler), typeof(TabNav));

        public event NavItemChangedEventHandler NavItemChanged
        {
            add { AddHandler(NavItemChangedEvent, value); }
            remove { RemoveHandler(NavItemChangedEvent, value); }
        }

        /// <summary>
        /// Virtual, so a derived control can change or extend how the event is raised. The args
        /// carry the checked item for handlers to read.
        /// </summary>
        protected virtual void RaiseNavItemChangedEvent(TabNavItem tabNavItem)
        {
            NavItemChangedEventArgs navItemChangedEventArgs = new NavItemChangedEventArgs(NavItemChangedEvent, tabNavItem);
            RaiseEvent(navItemChangedEventArgs);
        }

        
        private void TabNavItem_Checked(object sender, RoutedEventArgs e)
        {
            // The item is taken from Source, not sender, and a Checked event from any element that
            // is not a TabNavItem is ignored.
            var tabNavItem = e.Source as TabNavItem;
            if( tabNavItem != null)
            {
                RaiseNavItemChangedEvent(tabNavItem);
            }
        }

        public delegate void NavItemChangedEventHandler(object sender, NavItemChangedEventArgs e);
        #endregion
    }
}
