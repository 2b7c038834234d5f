using System.Windows;

namespace Altevex.WPF.GlobalPages.Notification
{
    /// <summary>
    /// The window the popup notification dialogs are shown in.
    /// </summary>
    public partial class PopupNotificationWindow : Window
    {
        public PopupNotificationWindow()
        {
            InitializeComponent();
        }
    }
}
