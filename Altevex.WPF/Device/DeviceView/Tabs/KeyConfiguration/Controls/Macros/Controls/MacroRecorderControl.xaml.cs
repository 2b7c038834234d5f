/*
 * Hosts the macro recorder view and exposes its view model as a dependency property. It forwards a
 * focus event from the delay presenter to the model's delay command.
 */
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Controls
{
    /// <summary>
    /// Interaction logic for MacroRecorderControl.xaml
    /// </summary>
    public partial class MacroRecorderControl : UserControl
    {
        /// <summary>
        /// There is no default value or change callback, so the model stays null until a binding or
        /// caller sets it.
        /// </summary>
        public static readonly DependencyProperty MacroRecorderControlModelProperty =
            DependencyProperty.Register("MacroRecorderControlModel", typeof(MacroRecorderControlModel),
                typeof(MacroRecorderControl));

        public MacroRecorderControl()
        {
            InitializeComponent();
        }

        public MacroRecorderControlModel MacroRecorderControlModel
        {
            get => (MacroRecorderControlModel)GetValue(MacroRecorderControlModelProperty);
            set => SetValue(MacroRecorderControlModelProperty, value);
        }

        private void Presenter_DelayGotFocus(object sender, RoutedEventArgs e)
        {
            // The null checks make this a no-op when the model or its command has not been
            // supplied yet.
            MacroRecorderControlModel?.DelayGotFocusCommand?.Execute();
        }
    }
}
