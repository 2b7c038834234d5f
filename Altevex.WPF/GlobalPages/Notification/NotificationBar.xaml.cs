using System.Windows.Controls;

namespace Altevex.WPF.GlobalPages.Notification
{
    /// <summary>
    /// The notification bar: the info flag last shown, until it is closed or its time is up.
    /// </summary>
    public partial class NotificationBar : UserControl
    {
        public NotificationBar()
        {
            InitializeComponent();
        }
    }
}
