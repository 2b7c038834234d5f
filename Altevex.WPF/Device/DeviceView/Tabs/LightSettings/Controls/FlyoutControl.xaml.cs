/*
 * A flyout with a title, content, an icon button and a close button, whose open state is driven by
 * ActiveFlyoutId. Each instance gets its own random Id. When ActiveFlyoutId changes, the control
 * moves RootControl into one of three states: OpenState if the value equals its Id,
 * OtherTabOpenState if it holds some other id, or AllTabsClosedState if it is null. Clicking the
 * icon toggles ActiveFlyoutId between this Id and null, and the close button clears it. When
 * several flyouts bind the same ActiveFlyoutId, at most one is open at a time.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    /// <summary>
    /// Interaction logic for FlyoutControl.xaml
    /// </summary>
    [TemplateVisualState(Name = OpenState, GroupName = "ControlStates")]
    [TemplateVisualState(Name = OtherTabOpenState, GroupName = "ControlStates")]
    [TemplateVisualState(Name = AllTabsClosedState, GroupName = "ControlStates")]
    public partial class FlyoutControl : UserControl
    {
        /// <summary>
        /// This Id is created once per instance and is never exposed directly. It leaves the
        /// control only by being written into ActiveFlyoutId.
        /// </summary>
        private Guid Id { get; } = Guid.NewGuid();

        /// <summary>
        /// These are the visual state names passed to VisualStateManager.GoToState. nameof makes
        /// each string equal to its constant's name.
        /// </summary>
        public const string OpenState = nameof(OpenState);
        public const string OtherTabOpenState = nameof(OtherTabOpenState);
        public const string AllTabsClosedState = nameof(AllTabsClosedState);

        public FlyoutControl()
        {
            InitializeComponent();
        }

        public Guid? ActiveFlyoutId
        {
            get { return (Guid?)GetValue(ActiveFlyoutIdProperty); }
            set { SetValue(ActiveFlyoutIdProperty, value); }
        }

        public object FlyoutContent
        {
            get { return GetValue(FlyoutContentProperty); }
            set { SetValue(FlyoutContentProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public Style IconStyle
        {
            get { return (Style)GetValue(IconStyleProperty); }
            set { SetValue(IconStyleProperty, value); }
        }

        public bool IconStyleActive
        {
            get { return (bool)GetValue(IconStyleActiveProperty); }
            set { SetValue(IconStyleActiveProperty, value); }
        }

        /// <summary>
        /// OnActiveFlyoutChange runs only when the value actually changes. The initial null default
        /// therefore sets no visual state on its own.
        /// </summary>
        public static readonly DependencyProperty ActiveFlyoutIdProperty =
            DependencyProperty.Register("ActiveFlyoutId", typeof(Guid?),
              typeof(FlyoutControl), new PropertyMetadata(null, OnActiveFlyoutChange));

        public static readonly DependencyProperty FlyoutContentProperty =
            DependencyProperty.Register("FlyoutContent", typeof(object),
              typeof(FlyoutControl), new PropertyMetadata(null));

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string),
              typeof(FlyoutControl), new PropertyMetadata(null));

        public static readonly DependencyProperty IconStyleProperty =
            DependencyProperty.Register("IconStyle", typeof(Style), typeof(FlyoutControl),
                new PropertyMetadata(null));

        /// <summary>
        /// This is registered as an attached property owned by ContentControl rather than
        /// FlyoutControl. The IconStyleActive wrapper reads and writes it through GetValue and
        /// SetValue on the flyout itself.
        /// </summary>
        public static readonly DependencyProperty IconStyleActiveProperty =
            DependencyProperty.RegisterAttached("IconStyleActive", typeof(bool),
                typeof(ContentControl), new PropertyMetadata(false));

        private static void OnActiveFlyoutChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FlyoutControl flyoutControl)
            {
                var newState = AllTabsClosedState;
                // For example, with an Id of A: a value of A gives OpenState, a value of B gives
                // OtherTabOpenState, and null keeps the AllTabsClosedState chosen above.
                if (flyoutControl.ActiveFlyoutId == flyoutControl.Id)
                    newState = OpenState;
                else if (flyoutControl.ActiveFlyoutId != null)
                    newState = OtherTabOpenState;

                // Passing true asks VisualStateManager to use the transitions defined for the
                // state group. RootControl is an element named in the XAML.
                VisualStateManager.GoToState(flyoutControl.RootControl, newState, true);
            }
        }

        private void Icon_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the icon of the open flyout closes it by setting the value to null.
            // Otherwise this flyout takes over, which moves any other flyout bound to the same
            // value into OtherTabOpenState.
            if (ActiveFlyoutId == Id)
                ActiveFlyoutId = null;
            else
                ActiveFlyoutId = Id;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // This clears the shared value whichever flyout was open, so every flyout bound to it
            // moves to AllTabsClosedState.
            ActiveFlyoutId = null;
        }
    }
}
