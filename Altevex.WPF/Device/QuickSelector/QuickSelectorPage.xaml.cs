using System.Windows.Controls;

namespace Altevex.WPF.Device.QuickSelector
{
    /// <summary>
    /// The quick selector overlay.
    /// </summary>
    public partial class QuickSelectorPage : UserControl
    {
        public QuickSelectorPage()
        {
            InitializeComponent();
        }
    }
}
