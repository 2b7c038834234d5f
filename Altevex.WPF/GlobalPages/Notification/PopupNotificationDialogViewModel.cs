using Prism.Mvvm;

namespace Altevex.WPF.GlobalPages.Notification
{
    /// <summary>
    /// View model of the popup notification dialog: the notification's title and text.
    /// </summary>
    public class PopupNotificationDialogViewModel : BindableBase
    {
        private string _title;
        private string _message;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }
    }
}
