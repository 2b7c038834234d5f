/*
 * Provides a button control that exposes a NavigationButtonControlModel and a command taking a
 * string as dependency properties, for its XAML to bind to.
 */
using Prism.Commands;
using System.Windows;
using System.Windows.Controls;

namespace Altevex.WPF.GlobalPages.GlobalSettings.Controls
{
    /// <summary>
    /// Interaction logic for NavigationButtonControl.xaml
    /// </summary>
    public partial class NavigationButtonControl : UserControl
    {
        public static readonly DependencyProperty NavigationButtonProperty =
               DependencyProperty.Register(nameof(NavigationButton), typeof(NavigationButtonControlModel), typeof(NavigationButtonControl),
                                            new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonCommandProperty =
            DependencyProperty.Register(nameof(ButtonCommand), typeof(DelegateCommand<string>), typeof(NavigationButtonControl),
                                         new PropertyMetadata(null));


        public NavigationButtonControl()
        {
            InitializeComponent();

            // Only LayoutRoot gets the control itself as data context. The inner bindings
            // therefore read NavigationButton and ButtonCommand from this control, while the
            // control's own DataContext stays inherited, so a host can bind these properties from
            // its own view model.
            LayoutRoot.DataContext = this;
        }

        public NavigationButtonControlModel NavigationButton
        {
            get => (NavigationButtonControlModel)GetValue(NavigationButtonProperty);
            set => SetValue(NavigationButtonProperty, value);
        }
        public DelegateCommand<string> ButtonCommand
        {
            get => (DelegateCommand<string>)GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value);
        }
    }
}
