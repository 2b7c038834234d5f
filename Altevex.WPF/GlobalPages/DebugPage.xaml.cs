/*
 * Code-behind for a debug overlay page; its constructor only loads the page's XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;
using Altevex.WPF.Controls.OverlayPage;

namespace Altevex.WPF.GlobalPages
{
    /// <summary>
    /// Interaction logic for DebugPage.xaml
    /// </summary>
    public partial class DebugPage : OverlayPageControl
    {
        public DebugPage()
        {
            InitializeComponent();
        }
    }
}
