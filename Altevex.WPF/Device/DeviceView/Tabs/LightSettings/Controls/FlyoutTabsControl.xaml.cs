/*
 * Hosts flyouts described by a FlyoutTabsControlModel and tracks the open one through
 * ActiveFlyoutId. Each change to ActiveFlyoutId sets IsAnyTabOpen to whether the id is non-null,
 * and layout can bind to that. When the control's Visibility becomes anything other than Visible,
 * ActiveFlyoutId is reset to null, which in turn clears IsAnyTabOpen.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    /// <summary>
    /// Interaction logic for FlyoutTabsControl.xaml
    /// </summary>
    public partial class FlyoutTabsControl : UserControl
    {
        public FlyoutTabsControl()
        {
            InitializeComponent();
        }

        public FlyoutTabsControlModel FlyoutTabs
        {
            get { return (FlyoutTabsControlModel)GetValue(FlyoutTabsProperty); }
            set { SetValue(FlyoutTabsProperty, value); }
        }

        /// <summary>
        /// The setter is protected, so only this class or a subclass assigns the value through this
        /// wrapper. Other code reads it or binds to it.
        /// </summary>
        public bool IsAnyTabOpen
        {
            get { return (bool)GetValue(IsAnyTabOpenProperty); }
            protected set { SetValue(IsAnyTabOpenProperty, value); }
        }

        public Guid? ActiveFlyoutId
        {
            get { return (Guid?)GetValue(ActiveFlyoutIdProperty); }
            set { SetValue(ActiveFlyoutIdProperty, value); }
        }

        public static readonly DependencyProperty FlyoutTabsProperty =
            DependencyProperty.Register("FlyoutTabs", typeof(FlyoutTabsControlModel),
                typeof(FlyoutTabsControl), new PropertyMetadata(null));

        public static readonly DependencyProperty IsAnyTabOpenProperty =
            DependencyProperty.Register("IsAnyTabOpen", typeof(bool), typeof(FlyoutTabsControl),
                new PropertyMetadata(false));

        public static readonly DependencyProperty ActiveFlyoutIdProperty =
            DependencyProperty.Register("ActiveFlyoutId", typeof(Guid?),
                typeof(FlyoutTabsControl), new PropertyMetadata(null, OnActiveFlyoutIdChange));

        /// <summary>
        /// For example, a new Guid sets IsAnyTabOpen to true, and null sets it back to false. The
        /// callback fires only when the value actually changes.
        /// </summary>
        private static void OnActiveFlyoutIdChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FlyoutTabsControl flyoutTabs)
            {
                flyoutTabs.IsAnyTabOpen = flyoutTabs.ActiveFlyoutId != null;
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The base call runs first, so WPF's normal handling of every property change still
            // happens before this override reacts.
            base.OnPropertyChanged(e);

            // Both Hidden and Collapsed count. Clearing the id here triggers
            // OnActiveFlyoutIdChange, which sets IsAnyTabOpen to false.
            if (e.Property == VisibilityProperty && Visibility != Visibility.Visible)
                ActiveFlyoutId = null;
        }
    }
}
