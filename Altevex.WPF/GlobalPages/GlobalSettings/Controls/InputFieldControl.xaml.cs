/*
 * Provides a settings text field whose visual state lives in the State dependency property and
 * whose text is checked and pushed into an InputFieldControlModel. The mouse, focus and
 * placeholder handlers each pick a state from the current text and from whether ErrorMessage holds
 * a local value. TextChanged runs the model's optional validator, sets or clears ErrorMessage, and
 * copies accepted text into the model. InputTextBoxToVisibilityConverter combines state flags and
 * an error message into a Visibility.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.GlobalPages.GlobalSettings.Controls
{
    /// <summary>
    /// Interaction logic for InputFieldControl.xaml
    /// </summary>
    public partial class InputFieldControl : UserControl
    {
        public static readonly DependencyProperty InputFieldModelProperty =
            DependencyProperty.Register(nameof(InputFieldModel), typeof(InputFieldControlModel), typeof(InputFieldControl),
                new PropertyMetadata(null));

        /// <summary>
        /// Starts at Idle, and every handler below changes it only through GoToState.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register(nameof(State), typeof(InputFieldEntryState), typeof(InputFieldControl),
                new PropertyMetadata(InputFieldEntryState.Idle));

        public static readonly DependencyProperty AcceptsReturnProperty =
            DependencyProperty.Register(nameof(AcceptsReturn), typeof(bool), typeof(InputFieldControl),
                new PropertyMetadata(false));

        public static readonly DependencyProperty ErrorMessageProperty =
            DependencyProperty.Register(nameof(ErrorMessage), typeof(string), typeof(InputFieldControl),
                new PropertyMetadata(null));

        public InputFieldControlModel InputFieldModel
        {
            get => (InputFieldControlModel)GetValue(InputFieldModelProperty);
            set => SetValue(InputFieldModelProperty, value);
        }

        public InputFieldEntryState State
        {
            get => (InputFieldEntryState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        public bool AcceptsReturn
        {
            get => (bool)GetValue(AcceptsReturnProperty);
            set => SetValue(AcceptsReturnProperty, value);
        }

        public string ErrorMessage
        {
            get => (string)GetValue(ErrorMessageProperty);
            set => SetValue(ErrorMessageProperty, value);
        }

        public InputFieldControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Looks only at the locally set value. When that value is unset or null, the check below
        /// yields false; any other local value, even an empty string, counts as an error.
        /// </summary>
        private bool HasError()
        {
            var localValue = ReadLocalValue(ErrorMessageProperty);

            if (localValue == DependencyProperty.UnsetValue || localValue == null)
            {
                return (localValue is string errorMessage && errorMessage.Length > 0);
            }

            return true;
        }

        /// <summary>
        /// The control argument is not used; the method only assigns State.
        /// </summary>
        private void GoToState(Control control, InputFieldEntryState newState)
        {
            State = newState;
        }

        /// <summary>
        /// Priority is Error first, then Hover for empty text, then ValueHover; GotFocus uses the
        /// same rule.
        /// </summary>
        private void TextBox_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                GoToState(textBox, HasError()
                    ? InputFieldEntryState.Error
                    : string.IsNullOrEmpty(textBox.Text)
                        ? InputFieldEntryState.Hover
                        : InputFieldEntryState.ValueHover);
            }
        }

        /// <summary>
        /// On leaving, the rule is Error first, then Idle for empty text, then Value; LostFocus
        /// matches it.
        /// </summary>
        private void TextBox_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                GoToState(textBox, HasError()
                    ? InputFieldEntryState.Error
                    : string.IsNullOrEmpty(textBox.Text)
                        ? InputFieldEntryState.Idle
                        : InputFieldEntryState.Value);
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                GoToState(textBox, HasError()
                    ? InputFieldEntryState.Error
                    : string.IsNullOrEmpty(textBox.Text)
                        ? InputFieldEntryState.Hover
                        : InputFieldEntryState.ValueHover);
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                GoToState(textBox, HasError()
                    ? InputFieldEntryState.Error
                    : string.IsNullOrEmpty(textBox.Text)
                        ? InputFieldEntryState.Idle
                        : InputFieldEntryState.Value);
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // With no validator, the text is accepted as is and ErrorMessage keeps whatever it
                // held before.
                if (InputFieldModel.Validate != null)
                {
                    if (!InputFieldModel.Validate(textBox.Text, out var errorMessage))
                    {
                        GoToState(textBox, InputFieldEntryState.Error);
                        // A non-blank FixedErrorMessage overrides the validator's text. For
                        // example, if the validator rejects "ab" with "too short" and
                        // FixedErrorMessage is empty, ErrorMessage becomes "too short".
                        ErrorMessage = string.IsNullOrWhiteSpace(InputFieldModel.FixedErrorMessage)
                            ? errorMessage
                            : InputFieldModel.FixedErrorMessage;
                        e.Handled = true;

                        // Returning here skips the copy into the model, so Value keeps the last
                        // text that passed validation.
                        return;
                    }

                    GoToState(textBox, string.IsNullOrEmpty(textBox.Text) ? InputFieldEntryState.Input : InputFieldEntryState.ValueHover);
                    ErrorMessage = null;
                    e.Handled = true;
                }

                // Both branches give the same result: Input for empty text and ValueHover
                // otherwise.
                GoToState(textBox, HasError()
                    ? string.IsNullOrEmpty(textBox.Text)
                        ? InputFieldEntryState.Input
                        : InputFieldEntryState.ValueHover
                    : string.IsNullOrEmpty(textBox.Text)
                        ? InputFieldEntryState.Input
                        : InputFieldEntryState.ValueHover);

                // Setting Value notifies PropertyChanged for bindings and raises ValueChanged for
                // listeners.
                InputFieldModel.Value = textBox.Text;
                InputFieldModel.RaiseValueChanged();
            }
        }

        /// <summary>
        /// Only Idle and Hover move to Input, so Error, Value and the other states are left as they
        /// are.
        /// </summary>
        private void PlaceHolder_GotFocus(object sender, RoutedEventArgs e)
        {
            if (State == InputFieldEntryState.Idle ||
                State == InputFieldEntryState.Hover)
            {
                GoToState(sender as Control, InputFieldEntryState.Input);
            }
        }

        private void PlaceHolder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (State == InputFieldEntryState.Idle ||
                State == InputFieldEntryState.Hover)
            {
                GoToState(sender as Control, InputFieldEntryState.Input);
            }

            // Focus moves to the text box on every click, even when the state is left unchanged.
            txtValue.Focus();
        }
    }

    /// <summary>
    /// Holds the field's settings and text; the control reads Validate and FixedErrorMessage from
    /// it and writes Value to it.
    /// </summary>
    public class InputFieldControlModel : BindableBase
    {
        private int _maxLines = 1;
        private string _placeHolderTitle;
        private string _value;
        private int _maxTextSize;

        /// <summary>
        /// Returns true when data is acceptable; on false, message supplies the text that is shown
        /// unless FixedErrorMessage is set.
        /// </summary>
        public delegate bool Validation(string data, out string message);

        public string PlaceHolderTitle
        {
            get => _placeHolderTitle;
            set => SetProperty(ref _placeHolderTitle, value);
        }

        public string Value
        {
            get => _value;
            // ValueChanged fires on every assignment, even when SetProperty finds the value
            // unchanged.
            set
            {
                SetProperty(ref _value, value);
                RaiseValueChanged();
            }
        }

        public event Action<string> ValueChanged;

        public void RaiseValueChanged()
        {
            ValueChanged?.Invoke(_value);
        }

        public int MaxTextSize
        {
            get => _maxTextSize;
            set => SetProperty(ref _maxTextSize, value);
        }

        public int MaxLines
        {
            get => _maxLines;
            set => SetProperty(ref _maxLines, value);
        }

        /// <summary>
        /// Optional; if it is left null, the control skips validation and accepts any text.
        /// </summary>
        public Validation Validate;

        private string _fixedErrorMessage;

        public string FixedErrorMessage
        {
            get => _fixedErrorMessage;
            set => SetProperty(ref _fixedErrorMessage, value);
        }
    }

    public class InputTextBoxToVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] and values[1] must be boxed bools, and an optional third entry is the error
        /// message. The text box is Visible only when values[0] is true, values[1] is false and
        /// there is no non-empty message. For example, true, false, "" gives Visible, while true,
        /// false, "bad" gives Collapsed.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var idleState = !(bool)values[0];
            var hoverState = (bool)values[1];
            var errorMessageState = values.Length >= 3 && values[2] is string data && data.Length > 0;

            return idleState || hoverState || errorMessageState ? Visibility.Collapsed : Visibility.Visible;
        }

        // No need to implement converting back on a one-way binding
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
