using System.Windows;
using System.Windows.Input;
using Altevex.Controls.Molecules.Macros;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Controls
{
    /// <summary>
    /// Hands the macro editor's commands the events they take, as XAML binds no event to a command:
    /// KeyCommand runs with each key press and release that reaches the element it is set on (the
    /// editor records them); DelayGotFocusCommand runs when a delay field of the MacroPresenter it
    /// is set on gets the focus.
    /// </summary>
    public static class MacroRecorderEvents
    {
        public static readonly DependencyProperty KeyCommandProperty = DependencyProperty.RegisterAttached(
            "KeyCommand", typeof(ICommand), typeof(MacroRecorderEvents), new PropertyMetadata(null, OnKeyCommandChanged));

        public static readonly DependencyProperty DelayGotFocusCommandProperty = DependencyProperty.RegisterAttached(
            "DelayGotFocusCommand", typeof(ICommand), typeof(MacroRecorderEvents), new PropertyMetadata(null, OnDelayGotFocusCommandChanged));

        public static ICommand GetKeyCommand(DependencyObject element) => (ICommand)element.GetValue(KeyCommandProperty);

        public static void SetKeyCommand(DependencyObject element, ICommand value) => element.SetValue(KeyCommandProperty, value);

        public static ICommand GetDelayGotFocusCommand(DependencyObject element) => (ICommand)element.GetValue(DelayGotFocusCommandProperty);

        public static void SetDelayGotFocusCommand(DependencyObject element, ICommand value) => element.SetValue(DelayGotFocusCommandProperty, value);

        /// <summary>
        /// The handlers are taken off before they are put on, so a command set again runs once.
        /// </summary>
        private static void OnKeyCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement element)
            {
                element.PreviewKeyDown -= RunKeyCommand;
                element.PreviewKeyUp -= RunKeyCommand;
                element.PreviewKeyDown += RunKeyCommand;
                element.PreviewKeyUp += RunKeyCommand;
            }
        }

        private static void RunKeyCommand(object sender, KeyEventArgs e)
        {
            var command = GetKeyCommand((DependencyObject)sender);
            if (command?.CanExecute(e) == true)
                command.Execute(e);
        }

        private static void OnDelayGotFocusCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MacroPresenter presenter)
            {
                presenter.DelayGotFocus -= RunDelayGotFocusCommand;
                presenter.DelayGotFocus += RunDelayGotFocusCommand;
            }
        }

        private static void RunDelayGotFocusCommand(object sender, RoutedEventArgs e)
        {
            GetDelayGotFocusCommand((DependencyObject)sender)?.Execute(null);
        }
    }
}
