/*
 * Provides a hex color text box whose look follows an Idle, Hover and Active state machine, with
 * HexInputControlModel holding the text, the committed color and the interaction flags. Mouse,
 * focus and key handlers in the control set MouseHover or InputActive on the model, call
 * UpdateInputControlState and copy its result into InputControlState. The change callback of
 * InputControlState then switches the visual state of RootControl. Typed text passes through
 * CleanInput in the TextHexColor setter, and each accepted edit reports a previewable color
 * through OnHexColorChanged. Turning InputActive on clears the text; turning it off commits the
 * text to HexColor when it forms a valid 3- or 6-digit color.
 */
using Prism.Mvvm;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    /// <summary>
    /// Interaction logic for HexInputControl.xaml
    /// </summary>
    [TemplateVisualState(Name = IdleState, GroupName = "HexInputVisualGroup")]
    [TemplateVisualState(Name = HoverState, GroupName = "HexInputVisualGroup")]
    [TemplateVisualState(Name = ActiveState, GroupName = "HexInputVisualGroup")]
    public partial class HexInputControl : UserControl
    {
        /// <summary>
        /// Names of the visual states in HexInputVisualGroup; GoToState finds a state in the XAML
        /// only by these exact names.
        /// </summary>
        public const string IdleState = "Idle";
        public const string HoverState = "Hover";
        public const string ActiveState = "Active";
        /// <summary>
        /// Assigning a model copies its current ControlState into InputControlState through
        /// OnHexInputModelPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty HexInputModelProperty =
            DependencyProperty.Register(nameof(HexInputModel), typeof(HexInputControlModel), typeof(HexInputControl),
                new PropertyMetadata(default(HexInputControlModel), OnHexInputModelPropertyChanged));

        public HexInputControlModel HexInputModel
        {
            get { return (HexInputControlModel)GetValue(HexInputModelProperty); }
            set { SetValue(HexInputModelProperty, value); }
        }

        private static void OnHexInputModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HexInputControl hexInputControl)
            {
                // ControlState is an enum, so the comparison with null is true only when
                // HexInputModel itself is null, which resets the control to Idle.
                hexInputControl.InputControlState = hexInputControl.HexInputModel?.ControlState ==
                                                    null
                    ? HexInputControlInteractionState.Idle
                    : hexInputControl.HexInputModel.ControlState;
            }
        }

        public static readonly DependencyProperty InputControlStateProperty =
            DependencyProperty.Register(nameof(InputControlState), typeof(HexInputControlInteractionState), typeof(HexInputControl),
                new PropertyMetadata(HexInputControlInteractionState.Idle, OnInputControlStateChanged));


        public HexInputControlInteractionState InputControlState
        {
            get { return (HexInputControlInteractionState)GetValue(InputControlStateProperty); }
            set { SetValue(InputControlStateProperty, value); }
        }

        public HexInputControl()
        {
            InitializeComponent();

            // Puts RootControl in Idle without a transition, since the default Idle value of
            // InputControlState never raises its change callback.
            VisualStateManager.GoToState(RootControl, IdleState, false);
        }

        private static void OnInputControlStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HexInputControl hexInputControl)
            {
                // Maps each state to its visual state with transitions; any value outside the
                // three named ones falls back to Idle.
                switch (hexInputControl.InputControlState)
                {
                    case HexInputControlInteractionState.Idle:
                        VisualStateManager.GoToState(hexInputControl.RootControl, IdleState, true);
                        break;
                    case HexInputControlInteractionState.Hover:
                        VisualStateManager.GoToState(hexInputControl.RootControl, HoverState, true);
                        break;
                    case HexInputControlInteractionState.Active:
                        VisualStateManager.GoToState(hexInputControl.RootControl, ActiveState, true);
                        break;
                    default:
                        VisualStateManager.GoToState(hexInputControl.RootControl, IdleState, true);
                        break;
                }
            }
        }


        /// <summary>
        /// The pointer and focus handlers share one pattern: update a flag on the model, then let
        /// UpdateInputControlState choose the new state. They expect HexInputModel to be set.
        /// </summary>
        private void HexInputControl_MouseEnter(object sender, MouseEventArgs e)
        {
            HexInputModel.MouseHover = true;
            InputControlState = HexInputModel.UpdateInputControlState();
        }

        private void HexInputControl_MouseLeave(object sender, MouseEventArgs e)
        {
            HexInputModel.MouseHover = false;
            InputControlState = HexInputModel.UpdateInputControlState();
        }

        /// <summary>
        /// A click activates input even when focus was already there; because the InputActive
        /// setter runs HandleInputActiveChange on every assignment, this clears the text again.
        /// </summary>
        private void HexTextBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            HexInputModel.InputActive = true;
            InputControlState = HexInputModel.UpdateInputControlState();
        }

        /// <summary>
        /// Losing focus commits the input: InputActive false makes the model validate TextHexColor
        /// into HexColor.
        /// </summary>
        private void HexTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            HexInputModel.InputActive = false;

            InputControlState = HexInputModel.UpdateInputControlState();
        }

        private void HexTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            HexInputModel.InputActive = true;

            InputControlState = HexInputModel.UpdateInputControlState();
        }

        /// <summary>
        /// Keeps the caret at the end with no selection, so text can only be typed or deleted at
        /// its end. The handler is detached while moving the caret because Select raises
        /// SelectionChanged again and would otherwise recurse.
        /// </summary>
        private void HexTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                textBox.SelectionChanged -= HexTextBox_SelectionChanged;

                textBox.SelectionLength = 0;
                textBox.Select(textBox.Text.Length, 0);

                textBox.SelectionChanged += HexTextBox_SelectionChanged;
            }

            e.Handled = true;
        }

        private void HexTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape clears the text before deactivating, so the commit sees only "#", fails
            // validation and keeps the previous HexColor.
            if (e.Key == Key.Escape)
            {
                HexInputModel.TextHexColor = "";
                HexInputModel.InputActive = false;
                InputControlState = HexInputModel.UpdateInputControlState();
            }
            else if (e.Key == Key.Enter)
            {
                // Enter commits the typed text the same way losing focus does; this handler does
                // not move focus.
                HexInputModel.InputActive = false;
                InputControlState = HexInputModel.UpdateInputControlState();
            }
        }
    }

    /// <summary>
    /// Holds the state behind one hex input: the committed HexColor, the text being typed, the hint
    /// text, and the flags that UpdateInputControlState turns into Idle, Hover or Active.
    /// </summary>
    public class HexInputControlModel : BindableBase
    {
        public delegate void OnColorChanged(string coolor);
        /// <summary>
        /// Matches one hex digit anywhere; CleanInput counts its matches to check that every
        /// character after '#' is a hex digit.
        /// </summary>
        static Regex SingleCharacterInputRegex = new Regex("[A-Fa-f0-9]");
        /// <summary>
        /// Whole-string match for the short form, '#' plus exactly three hex digits.
        /// </summary>
        static Regex FourCharacterInputRegex = new Regex("^#(?:[A-Fa-f0-9]{3}){1}$");
        /// <summary>
        /// Whole-string match for the long form, '#' plus exactly six hex digits.
        /// </summary>
        static Regex SevenCharacterInputRegex = new Regex("^#(?:[A-Fa-f0-9]{6}){1}$");
        private HexInputControlInteractionState _controlState;

        public OnColorChanged OnHexColorChanged { get => _onHexColorChanged; set => SetProperty(ref _onHexColorChanged, value); }
        public HexInputControlInteractionState ControlState
        {
            get => _controlState;
            set
            {
                SetProperty(ref _controlState, value);
            }
        }


        public string HintHexColor 
        { get => _hintHexColor; set => SetProperty(ref _hintHexColor, value); }
        /// <summary>
        /// Each assignment is filtered by CleanInput against the current text, then
        /// HandleTextHexCoolorChange runs even when the cleaned value equals the old one.
        /// </summary>
        public string TextHexColor
        {
            get => _textHexColor;
            set
            {
                string cleanedInput = CleanInput(value, _textHexColor);

                SetProperty(ref _textHexColor, cleanedInput);
                HandleTextHexCoolorChange();
            }
        }
        private OnColorChanged _onHexColorChanged;
        private string _hintHexColor;
        private string _textHexColor;
        /// <summary>
        /// Committing a color also writes the hint and text backing fields directly, bypassing
        /// CleanInput and HandleTextHexCoolorChange, so no callback fires from here; the two
        /// RaisePropertyChanged calls refresh the bindings of those fields.
        /// </summary>
        public string HexColor { 
            get => _hexColor; 
            set 
            {
                SetProperty(ref _hexColor, value);

                SetProperty(ref _hintHexColor, value, nameof(HexColor));
                SetProperty(ref _textHexColor, value, nameof(HexColor));
                RaisePropertyChanged(nameof(HintHexColor));
                RaisePropertyChanged(nameof(TextHexColor));
            }
        }
        
        public bool MouseHover { get => _mouseHover; set { SetProperty(ref _mouseHover, value); } }
        /// <summary>
        /// HandleInputActiveChange runs on every assignment, not only when the value changes.
        /// </summary>
        public bool InputActive { get => _inputActive; set 
            {
                { SetProperty(ref _inputActive, value); };
                HandleInputActiveChange();
            } 
        }
        private string _hexColor; 
        private bool _mouseHover;
        private bool _inputActive;
        private bool _isHintVisible;

        /// <summary>
        /// True while the text is at most the lone '#', so the hint with the committed color can be
        /// shown in its place.
        /// </summary>
        public bool IsHintVisible { get => _isHintVisible; private set => SetProperty(ref _isHintVisible, value); }

        /// <summary>
        /// OnHexColorChanged is assigned last, so the TextHexColor assignment here runs
        /// HandleTextHexCoolorChange without invoking any callback.
        /// </summary>
        public HexInputControlModel(string color, OnColorChanged  colorChangedHandler)
        {
            HexColor = color;
            TextHexColor = color;
            HintHexColor = color;
            OnHexColorChanged = colorChangedHandler;
        }

        /// <summary>
        /// Returns "#" for null, empty or text not starting with '#', so the text keeps its leading
        /// '#'. Text longer than seven characters, or with any non-hex character after '#', is
        /// rejected by returning fallback, the current text. Example: "#1A" is kept, while "#1G"
        /// yields one match for two characters and returns the fallback.
        /// </summary>
        private static string CleanInput(string input, string fallback)
        {
            string str = input;
            if (input == null || input.Length == 0 || !input.StartsWith("#"))
            {
                str = "#";
            }
            else
            {
                if (input.Length > 7)
                {
                    return fallback;
                }
                string value = input.Substring(1, input.Length - 1);
                if (SingleCharacterInputRegex.Matches(value).Count != input.Length - 1)
                {
                    return fallback;
                }
            }
            return str;
        }

        /// <summary>
        /// Expands the short form by doubling each digit, e.g. "#1aF" becomes "#11aaFF". A
        /// six-digit form is returned unchanged, and anything else, such as "#12" or "#", yields
        /// defaultHexColor.
        /// </summary>
        public static string ValidColorFromInput(string hexColor, string defaultHexColor)
        {
            if (FourCharacterInputRegex.IsMatch(hexColor))
            {
                string val1 = hexColor.Substring(1, 1);
                string val2 = hexColor.Substring(2, 1);
                string val3 = hexColor.Substring(3, 1);
                return "#" + val1 + val1 + val2 + val2 + val3 + val3;
            }
            else if (SevenCharacterInputRegex.IsMatch(hexColor))
            {
                return hexColor;
            }
            else
            {
                return defaultHexColor;
            }
        }

        /// <summary>
        /// Reports the color the current text stands for, falling back to the committed HexColor
        /// while the text is incomplete, so a listener can preview it before the commit; the hint
        /// is reset to the committed color.
        /// </summary>
        private void HandleTextHexCoolorChange()
        {
            OnHexColorChanged?.Invoke(ValidColorFromInput(TextHexColor, HexColor));
            HintHexColor = HexColor;

            IsHintVisible = TextHexColor.Length <= 1;
        }

        /// <summary>
        /// Activation clears the text, which CleanInput turns into "#". Deactivation validates the
        /// text into HexColor, keeping the old color when the text is not a full color, and reports
        /// the result.
        /// </summary>
        private void HandleInputActiveChange()
        {
            if (InputActive)
            {
                TextHexColor = "";
            }
            else
            {
                HexColor = ValidColorFromInput(TextHexColor, HexColor);
                OnHexColorChanged?.Invoke(HexColor);
            }


        }

        /// <summary>
        /// Moves one step per call. Idle becomes Hover when the pointer is over the control. Hover
        /// becomes Idle when the pointer leaves, or Active when input is active. Active becomes
        /// Idle once input ends, even with the pointer still over, and reaches Hover only on a
        /// later call. Example: enter gives Hover, click gives Active, the Enter key gives Idle.
        /// Focus gained while Idle without the pointer over leaves the state Idle.
        /// </summary>
        public HexInputControlInteractionState UpdateInputControlState()
        {
            switch (ControlState)
            {
                case HexInputControlInteractionState.Idle:
                    if (MouseHover)
                    {
                        ControlState = HexInputControlInteractionState.Hover;
                    }
                    break;
                case HexInputControlInteractionState.Hover:
                    if (!MouseHover)
                    {
                        ControlState = HexInputControlInteractionState.Idle;
                    }
                    else if (InputActive)
                    {
                        ControlState = HexInputControlInteractionState.Active;
                    }
                    break;
                case HexInputControlInteractionState.Active:
                    if (!InputActive)
                    {
                        ControlState = HexInputControlInteractionState.Idle;
                    }
                    break;
            }

            return ControlState;
        }

    }
}
