/*
 * Code-behind for a reusable step view exposing five bindable dependency properties, three strings
 * and two object-typed content slots, which the XAML uses to display one step of an update
 * overview.
 */
using System.Windows;
using System.Windows.Controls;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Controls
{
    public partial class OverviewStepControl : UserControl
    {
        /// <summary>
        /// Each property here is registered without metadata, so its default value is null and no
        /// change callback runs when it is set.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(OverviewStepControl));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }


        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(OverviewStepControl));

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }


        public static readonly DependencyProperty WarningMessageProperty =
            DependencyProperty.Register("WarningMessage", typeof(string), typeof(OverviewStepControl));

        public string WarningMessage
        {
            get => (string)GetValue(WarningMessageProperty);
            set => SetValue(WarningMessageProperty, value);
        }


        /// <summary>
        /// Typed as object rather than as a collection type so any list, such as a step model's
        /// icon or button list, can be bound without conversion.
        /// </summary>
        public static readonly DependencyProperty StatusIconsProperty =
            DependencyProperty.Register("StatusIcons", typeof(object), typeof(OverviewStepControl));

        public object StatusIcons
        {
            get => GetValue(StatusIconsProperty);
            set => SetValue(StatusIconsProperty, value);
        }


        public static readonly DependencyProperty ActionButtonsProperty =
            DependencyProperty.Register("ActionButtons", typeof(object), typeof(OverviewStepControl));

        public object ActionButtons
        {
            get => GetValue(ActionButtonsProperty);
            set => SetValue(ActionButtonsProperty, value);
        }


        public OverviewStepControl()
        {
            InitializeComponent();
        }
    }
}
