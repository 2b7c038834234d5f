/*
 * Describes one button in the update flow as a bindable set of type, icon placement, icon code,
 * label and command, each raising change notification through SetProperty so a bound view
 * refreshes when any of them is reassigned. The static factories fix the look for each role:
 * Negative puts its icon on the right with the Negative type, Positive puts it on the left with
 * the Positive type, and Cancel, Update, DoLater, BetterNot and ConfirmCancel only choose a label
 * and one of those two. Restart and TryAgain build Primary buttons directly, with the same icon
 * code and left placement, differing only in label.
 */
using System;
using Altevex.Controls.Molecules;
using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Models
{
    /// <summary>
    /// This model can be used to provide an action button to the user inside the update flow
    /// </summary>
    public class UpdateActionButtonModel : BindableBase
    {
        private AltevexButtonType _type;
        public AltevexButtonType Type
        {
            get => _type;
            set => SetProperty(ref _type, value);
        }

        private AltevexButtonIconFloat _iconFloat;
        public AltevexButtonIconFloat IconFloat
        {
            get => _iconFloat;
            set => SetProperty(ref _iconFloat, value);
        }

        private int _iconCode;
        public int IconCode
        {
            get => _iconCode;
            set => SetProperty(ref _iconCode, value);
        }

        private string _label;
        public string Label
        {
            get => _label;
            set => SetProperty(ref _label, value);
        }

        /// <summary>
        /// Holds the command for binding only; nothing in this class executes it, and it is null
        /// when a factory was called without one.
        /// </summary>
        private DelegateCommand _actionCommand;
        public DelegateCommand ActionCommand
        {
            get => _actionCommand;
            set => SetProperty(ref _actionCommand, value);
        }

        /// <summary>
        /// The command defaults to null, so a caller can create the button first and attach the
        /// command later through the ActionCommand setter, which notifies bindings.
        /// </summary>
        public static UpdateActionButtonModel Negative(string label, DelegateCommand command = null)
        {
            return new UpdateActionButtonModel
            {
                Label = label,
                IconCode = 59705,
                IconFloat = AltevexButtonIconFloat.Right,
                Type = AltevexButtonType.Negative,
                ActionCommand = command
            };
        }

        /// <summary>
        /// Mirrors Negative with the icon on the left and the Positive type; the command again
        /// defaults to null.
        /// </summary>
        public static UpdateActionButtonModel Positive(string label, DelegateCommand command = null)
        {
            return new UpdateActionButtonModel
            {
                Label = label,
                IconCode = 59691,
                IconFloat = AltevexButtonIconFloat.Left,
                Type = AltevexButtonType.Positive,
                ActionCommand = command
            };
        }

        /// <summary>
        /// Cancel, DoLater and BetterNot all yield identical Negative buttons apart from the label,
        /// so the label is the only way to tell them apart.
        /// </summary>
        public static UpdateActionButtonModel Cancel(DelegateCommand command)
        {
            return Negative("Cancel", command);
        }

        public static UpdateActionButtonModel Update(DelegateCommand command)
        {
            return Positive("Update Now", command);
        }

        public static UpdateActionButtonModel DoLater(DelegateCommand command)
        {
            return Negative("Do later", command);
        }

        public static UpdateActionButtonModel BetterNot(DelegateCommand command)
        {
            return Negative("Better not", command);
        }

        /// <summary>
        /// Uses the Positive styling even though it confirms a cancellation, so in a cancel prompt
        /// it stands opposite a Negative DoLater button.
        /// </summary>
        public static UpdateActionButtonModel ConfirmCancel(DelegateCommand command)
        {
            return Positive("Yes, Cancel", command);
        }

        /// <summary>
        /// Built directly rather than through Positive, so it gets the Primary type while keeping
        /// the left icon placement.
        /// </summary>
        public static UpdateActionButtonModel Restart(DelegateCommand command)
        {
            return new UpdateActionButtonModel
            {
                Label = "Restart",
                IconCode = 59708,
                IconFloat = AltevexButtonIconFloat.Left,
                Type = AltevexButtonType.Primary,
                ActionCommand = command
            };
        }

        public static UpdateActionButtonModel TryAgain(DelegateCommand command)
        {
            return new UpdateActionButtonModel
            {
                Label = "Try Again",
                IconCode = 59708,
                IconFloat = AltevexButtonIconFloat.Left,
                Type = AltevexButtonType.Primary,
                ActionCommand = command
            };
        }
    }
}
