using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Altevex.Controls.Molecules
{
    /// <summary>
    /// Invalid has no matching visual state, so setting State to Invalid leaves the control in
    /// whatever visual state it was already showing.
    /// </summary>
    public enum UpdateStatusIconState
    {
        Idle = 0,
        Downloading = 1,
        Installing = 2,
        Done = 3,
        Error = 4,
        Invalid = 5,
        Inactive = 6,
        // The states below are set by the update workflows; none has a visual state of its own,
        // so they leave the control in the visual state it was already showing.
        Pending = 7,
        Ready = 8,
        Downloaded = 9,
        Busy = 10,
        Updating = 11,
        Verifying = 12,
        Updated = 13,
        Success = 14,
        Icon = 15,
        Active = 16,
        NotConnected = 17,
        Failed = 18
    }

    /// <summary>
    /// Update Status Icon Control; shows the state and progress of an update.
    /// </summary>
    [TemplateVisualState(GroupName = "UpdateStatusIconControlStates", Name = VisualStateDownloading)]
    [TemplateVisualState(GroupName = "UpdateStatusIconControlStates", Name = VisualStateIdle)]
    [TemplateVisualState(GroupName = "UpdateStatusIconControlStates", Name = VisualStateInactive)]
    [TemplateVisualState(GroupName = "UpdateStatusIconControlStates", Name = VisualStateInstalling)]
    [TemplateVisualState(GroupName = "UpdateStatusIconControlStates", Name = VisualStateDone)]
    [TemplateVisualState(GroupName = "UpdateStatusIconControlStates", Name = VisualStateError)]
    public partial class UpdateStatusIconControl : UserControl
    {

        #region Fields

        public static readonly DependencyProperty StatusLabelProperty =
                DependencyProperty.Register("StatusLabel", typeof(string), typeof(UpdateStatusIconControl),
                                            new PropertyMetadata(null));

        public static readonly DependencyProperty IdleIconProperty =
                DependencyProperty.Register("IdleIcon", typeof(Object), typeof(UpdateStatusIconControl),
                                            new PropertyMetadata(null));

        public static readonly DependencyProperty IdleIconColorProperty =
                DependencyProperty.Register("IdleIconColor", typeof(Color), typeof(UpdateStatusIconControl),
                                            new PropertyMetadata(Colors.White));

        /// <summary>
        /// The default is Invalid, and the changed callback does not run for the default value. No
        /// visual state is applied until State is first set to another value.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
                DependencyProperty.Register("State", typeof(UpdateStatusIconState), typeof(UpdateStatusIconControl),
                                            new PropertyMetadata(UpdateStatusIconState.Invalid, OnStateChanged));

        /// <summary>
        /// OnProgressChanged runs only when the value actually changes. ProgressLabel therefore
        /// stays null until Progress is set to something other than 0.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty =
                DependencyProperty.Register("Progress", typeof(int), typeof(UpdateStatusIconControl),
                                            new PropertyMetadata(0, OnProgressChanged));

        public static readonly DependencyProperty ProgressLabelProperty =
                DependencyProperty.Register("ProgressLabel", typeof(string), typeof(UpdateStatusIconControl),
                                            new PropertyMetadata(null));

        /// <summary>
        /// These names must match the visual state names declared in the XAML. If no state matches,
        /// GoToState returns false and the display does not change.
        /// </summary>
        public const string VisualStateDownloading = "VisualStateDownloading";
        public const string VisualStateIdle = "VisualStateIdle";
        public const string VisualStateInactive = "VisualStateInactive";
        public const string VisualStateInstalling = "VisualStateInstalling";
        public const string VisualStateDone = "VisualStateDone";
        public const string VisualStateError = "VisualStateError";

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the visible status output label for the control.
        /// </summary>
        public String StatusLabel
        {
            get { return (String)GetValue(StatusLabelProperty); }
            set { SetValue(StatusLabelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Update Icon that is visible when no update
        /// is happening on an Update Target.
        /// </summary>
        public Object IdleIcon
        {
            get { return GetValue(IdleIconProperty); }
            set { SetValue(IdleIconProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Color of the Update Icon that is visible when no update
        /// is happening on an Update Target.
        /// </summary>
        public Color IdleIconColor
        {
            get { return (Color)GetValue(IdleIconColorProperty); }
            set { SetValue(IdleIconColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the state of the control; this determines which
        /// sections of the control are visible.
        /// </summary>
        public UpdateStatusIconState State
        {
            get { return (UpdateStatusIconState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the download/install progress percentage.
        /// </summary>
        public int Progress
        {
            get { return (int)GetValue(ProgressProperty); }
            set {
                // Set the value of the Progress.
                SetValue(ProgressProperty, value);
            }
        }

        /// <summary>
        /// Event handler for Progress changed;
        /// it forces ProgressLabel to update
        /// to represent Progress.
        /// </summary>
        /// <param name="depObj"></param>
        /// <param name="args"></param>
        private static void OnProgressChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            // Guards against the callback being invoked for some other DependencyObject type.
            UpdateStatusIconControl control = depObj as UpdateStatusIconControl;

            if (control != null)
            {
                // Any ProgressLabel assigned directly is overwritten the next time Progress
                // changes.
                control.ProgressLabel = IntToPercentString(control.Progress);
            }
        }

        /// <summary>
        /// Format percentage integers by using the "D2"
        /// integer formatting string followed by a percent sign.
        /// </summary>
        /// <param name="progress"></param>
        private static string IntToPercentString(int progress)
        {
            // D2 pads to at least two digits and does not clamp the value: 5 gives "05%", 100
            // gives "100%" and -3 gives "-03%".
            return $"{progress:D2}%";
        }

        /// <summary>
        /// Visible progress label; this may convert Progress to
        /// a "Progress%" representation.
        /// </summary>
        public String ProgressLabel
        {
            get { return (String)GetValue(ProgressLabelProperty); }
            set { SetValue(ProgressLabelProperty, value); }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Handler for State property changes; causes a Visual State change. 
        /// </summary>
        /// <param name="depObj"></param>
        /// <param name="args"></param>
        private static void OnStateChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            UpdateStatusIconControl control = depObj as UpdateStatusIconControl;

            if (control != null)
            {
                // Inside the callback, State already holds the new value, the same one as
                // args.NewValue.
                switch (control.State)
                {
                    case UpdateStatusIconState.Idle:
                        // Passing true plays any transitions defined between states in the XAML.
                        VisualStateManager.GoToState(control, VisualStateIdle, true);
                        break;

                    case UpdateStatusIconState.Downloading:
                        VisualStateManager.GoToState(control, VisualStateDownloading, true);
                        break;

                    case UpdateStatusIconState.Installing:
                        VisualStateManager.GoToState(control, VisualStateInstalling, true);
                        break;

                    case UpdateStatusIconState.Error:
                        VisualStateManager.GoToState(control, VisualStateError, true);
                        break;

                    case UpdateStatusIconState.Done:
                        VisualStateManager.GoToState(control, VisualStateDone, true);
                        break;

                    case UpdateStatusIconState.Inactive:
                        VisualStateManager.GoToState(control, VisualStateInactive, true);
                        break;

                    // Invalid, the update-workflow states, and any integer cast to the enum that
                    // has no named member, leave the current visual state unchanged.
                    default:
                        break;
                }
            }
        }

        #endregion

        #region Constructor
      
        /// <summary>
        /// Constructor
        /// </summary>
        public UpdateStatusIconControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
