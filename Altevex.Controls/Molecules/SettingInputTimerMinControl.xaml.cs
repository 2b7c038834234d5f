/*
 * Edits a whole number between MinValue and MaxValue in a text box and runs an optional Command
 * when an entry is accepted. AcceptsInsertion filters typed and pasted text first and checks only
 * the upper bound. The resulting text is then trimmed and checked against both bounds in
 * TextChanged, which falls back to MinValue when that check fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Altevex.Controls.Molecules
{
    /// <summary>
    /// Interaction logic for SettingInputTimerMinControl.xaml
    /// </summary>
    public partial class SettingInputTimerMinControl : UserControl
    {
        public static readonly DependencyProperty InputDataProperty = DependencyProperty.Register(
            nameof(InputData), typeof(int), typeof(SettingInputTimerMinControl), new PropertyMetadata(0));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            nameof(MinValue), typeof(int), typeof(SettingInputTimerMinControl), new PropertyMetadata(0));

        /// <summary>
        /// The default of 999 limits positive input to three digits when no maximum is set.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            nameof(MaxValue), typeof(int), typeof(SettingInputTimerMinControl), new PropertyMetadata(999));

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(ICommand), typeof(SettingInputTimerMinControl), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            nameof(CommandParameter), typeof(Object), typeof(SettingInputTimerMinControl), new PropertyMetadata(null));

        public int InputData
        {
            get { return (int)GetValue(InputDataProperty); }
            set { SetValue(InputDataProperty, value); }
        }

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public SettingInputTimerMinControl()
        {
            InitializeComponent();
        }

        private void txtInputData_TextChanged(object sender, TextChangedEventArgs e)
        {
            // int.TryParse accepts surrounding white space, so a space typed after "12" passes the
            // insertion check, and trimming here removes it. Setting Text to a changed string
            // raises this handler again.
            this.txtInputData.Text = (this.txtInputData.Text ?? string.Empty).Trim();

            // Empty or out-of-range text is replaced by MinValue, and the command is not run on
            // this pass. For example, deleting every digit with MinValue 0 leaves "0".
            if (!IsValidNumber())
            {
                this.txtInputData.Text = MinValue.ToString();
                return;
            }

            e.Handled = true;

            // The command runs only for text that passed both bounds.
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }

        private void txtInputData_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!AcceptsInsertion(e.Text))
            {
                // Setting Handled drops the typed characters before they reach the text box.
                e.Handled = true;
            }
        }

        private void txtInputData_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Non-text clipboard data is treated as an empty insertion, which leaves the current
            // text and passes only if that text already parses within MaxValue.
            if (!AcceptsInsertion(e.DataObject.GetData(DataFormats.Text) as string ?? string.Empty))
            {
                // Handled alone does not stop a paste; cancelling the command does.
                e.CancelCommand();
                return;
            }

            e.Handled = false;

            // An accepted paste runs the command here, while the text box still holds the text
            // from before the paste.
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }

        /// <summary>
        /// Whether the text with the inserted characters in place of the selection is a number no
        /// greater than MaxValue. Only the upper bound is checked: a prefix below MinValue, like "1"
        /// on the way to "15", is still valid input.
        /// </summary>
        private bool AcceptsInsertion(string inserted)
        {
            string text = this.txtInputData.Text ?? string.Empty;
            int start = this.txtInputData.SelectionStart;
            // Example with MaxValue 999: text "12" with the caret at the end and "5" typed gives
            // "125", which is accepted, while one more digit gives "1250", which is rejected. A
            // lone "-" does not parse, so it is rejected too.
            string proposed = text.Remove(start, this.txtInputData.SelectionLength).Insert(start, inserted);
            int number;
            return int.TryParse(proposed, out number) && number <= MaxValue;
        }

        /// <summary>
        /// Rejects text that does not parse and numbers outside MinValue..MaxValue, with both
        /// bounds inclusive.
        /// </summary>
        private bool IsValidNumber()
        {
            int number;
            if (int.TryParse(this.txtInputData.Text, out number))
            {
                if (number < MinValue)
                    return false;

                else if (number > MaxValue)
                    return false;
            }
            else
                return false;

            return true;
        }
    }
}
