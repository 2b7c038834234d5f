/*
 * Holds the fields every update step shows (status icons, action buttons, title, message and
 * warning), each raising change notification when reassigned, while each subclass fixes
 * NavigationKey for its own view. Only reassigning a list notifies bindings; adding to or removing
 * from the same list does not.
 */
using System.Collections.Generic;
using Prism.Mvvm;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Models
{
    public abstract class UpdateOverviewStepModel : BindableBase
    {
        public abstract string NavigationKey { get; }

        private List<UpdateStatusIconModel> _statusIcons;
        public List<UpdateStatusIconModel> StatusIcons
        {
            get => _statusIcons;
            set => SetProperty(ref _statusIcons, value);
        }

        private List<UpdateActionButtonModel> _actionButtons;
        public List<UpdateActionButtonModel> ActionButtons
        {
            get => _actionButtons;
            set => SetProperty(ref _actionButtons, value);
        }

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private string _message;
        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        private string _warningMessage;
        public string WarningMessage
        {
            get => _warningMessage;
            set => SetProperty(ref _warningMessage, value);
        }
    }
}
