using System.Windows.Controls;

namespace Altevex.WPF.GlobalPages.Notification
{
    /// <summary>
    /// The content of the popup notification dialog.
    /// </summary>
    public partial class PopupNotificationDialog : UserControl
    {
        public PopupNotificationDialog()
        {
            InitializeComponent();
        }
    }
}
