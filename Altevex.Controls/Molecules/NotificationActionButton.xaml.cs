/*
 * Drives a button's look from a download-and-install status. Setting State moves the control to
 * the matching named visual state, and setting Progress rewrites ProgressLabel as percentage text.
 * The mouse enter and leave handlers switch between ReadyToInstall and its hover variant, and
 * between Error and its hover variant, by assigning State. Every hover change therefore also
 * passes through the State change callback. All visual states share one group, so at most one of
 * them is active at a time.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Altevex.Controls.Molecules
{
    [TemplateVisualState(GroupName = "NotificationActionButtonStates", Name = VisualStateDownloading)]
    [TemplateVisualState(GroupName = "NotificationActionButtonStates", Name = VisualStateReadyToInstall)]
    [TemplateVisualState(GroupName = "NotificationActionButtonStates", Name = VisualStateReadyToInstallHover)]
    [TemplateVisualState(GroupName = "NotificationActionButtonStates", Name = VisualStateInstalling)]
    [TemplateVisualState(GroupName = "NotificationActionButtonStates", Name = VisualStateDone)]
    [TemplateVisualState(GroupName = "NotificationActionButtonStates", Name = VisualStateError)]
    [TemplateVisualState(GroupName = "NotificationActionButtonStates", Name = VisualStateErrorHover)]

    /// <summary>
    /// Interaction logic for NotificationActionButton.xaml
    /// </summary>
    public partial class NotificationActionButton : Button
    {
        /// <summary>
        /// These names are passed to VisualStateManager.GoToState. They must match both the
        /// TemplateVisualState attributes above and the state names in the control's template, or
        /// GoToState finds no state and returns false.
        /// </summary>
        public const string VisualStateDownloading = "VisualStateDownloading";
        public const string VisualStateReadyToInstall = "VisualStateReadyToInstall";
        public const string VisualStateReadyToInstallHover = "VisualStateReadyToInstallHover";
        public const string VisualStateInstalling = "VisualStateInstalling";
        public const string VisualStateDone = "VisualStateDone";
        public const string VisualStateError = "VisualStateError";
        public const string VisualStateErrorHover = "VisualStateErrorHover";

        /// <summary>
        /// The default is Invalid, which the change callback has no case for. A new button
        /// therefore shows no listed visual state until State is set to one of the handled values.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(NotificationActionButtonState),
            typeof(NotificationActionButton), new PropertyMetadata(NotificationActionButtonState.Invalid,
                        new PropertyChangedCallback(OnStateChanged)));

        public NotificationActionButtonState State
        {
            get => (NotificationActionButtonState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        /// <summary>
        /// Reads the new value from the instance rather than from args. With no default branch,
        /// Invalid or any unlisted value leaves the current visual state as it was. Passing true
        /// animates the transitions.
        /// </summary>
        private static void OnStateChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            var inst = depObj as NotificationActionButton;
            if (inst != null)
            {
                switch (inst.State)
                {
                    case NotificationActionButtonState.Downloading:
                        VisualStateManager.GoToState(inst, VisualStateDownloading, true);
                        break;
                    case NotificationActionButtonState.ReadyToInstall:
                        VisualStateManager.GoToState(inst, VisualStateReadyToInstall, true);
                        break;
                    case NotificationActionButtonState.ReadyToInstallHover:
                        VisualStateManager.GoToState(inst, VisualStateReadyToInstallHover, true);
                        break;
                    case NotificationActionButtonState.Installing:
                        VisualStateManager.GoToState(inst, VisualStateInstalling, true);
                        break;
                    case NotificationActionButtonState.Done:
                        VisualStateManager.GoToState(inst, VisualStateDone, true);
                        break;
                    case NotificationActionButtonState.Error:
                        VisualStateManager.GoToState(inst, VisualStateError, true);
                        break;
                    case NotificationActionButtonState.ErrorHover:
                        VisualStateManager.GoToState(inst, VisualStateErrorHover, true);
                        break;
                }
            }
        }

        /// <summary>
        /// The default of 0 does not raise the callback, and setting 0 again is not a change.
        /// ProgressLabel therefore stays null until Progress first receives a different value.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.Register("Progress", typeof(int),
            typeof(NotificationActionButton), new PropertyMetadata(0, new PropertyChangedCallback(OnProgressChanged)));

        public int Progress
        {
            get => (int)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        private static void OnProgressChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            var inst = depObj as NotificationActionButton;
            if (inst != null)
            {
                inst.ProgressLabel = IntToPercentString(inst.Progress);
            }
        }
        
        /// <summary>
        /// D2 pads to at least two digits: 5 becomes "05%", 42 stays "42%", and 100 gives "100%".
        /// The value is not clamped to the 0–100 range.
        /// </summary>
        private static string IntToPercentString(int progress)
        {
            return progress.ToString("D2") + "%";
        }

        /// <summary>
        /// The default is null. OnProgressChanged writes this property, but it is public and
        /// settable, so any direct write is replaced on the next Progress change.
        /// </summary>
        public static readonly DependencyProperty ProgressLabelProperty =
            DependencyProperty.Register("ProgressLabel", typeof(string),
            typeof(NotificationActionButton), new PropertyMetadata(null));

        public string ProgressLabel
        {
            get => (string)GetValue(ProgressLabelProperty);
            set => SetValue(ProgressLabelProperty, value);
        }

        public NotificationActionButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hover variants are entered only from ReadyToInstall and Error, so states such as
        /// Downloading ignore the pointer. The assignment fires OnStateChanged, which performs the
        /// visual state switch.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            NotificationActionButton button = sender as NotificationActionButton;
            if (button != null)
            {
                if (button.State == NotificationActionButtonState.ReadyToInstall)
                {
                    button.State = NotificationActionButtonState.ReadyToInstallHover;
                }
                else if(button.State == NotificationActionButtonState.Error)
                {
                    button.State = NotificationActionButtonState.ErrorHover;
                }
            }
        }

        /// <summary>
        /// Reverses Button_MouseEnter. If State was changed elsewhere while the pointer was over
        /// the button, for example to Installing, nothing is restored here.
        /// </summary>
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            NotificationActionButton button = sender as NotificationActionButton;
            if (button != null)
            {
                if (button.State == NotificationActionButtonState.ReadyToInstallHover)
                {
                    button.State = NotificationActionButtonState.ReadyToInstall;
                }
                else if (button.State == NotificationActionButtonState.ErrorHover)
                {
                    button.State = NotificationActionButtonState.Error;
                }
            }
        }
    }
}
