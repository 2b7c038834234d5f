using System.Windows.Controls;

namespace Altevex.WPF.GlobalPages
{
    /// <summary>
    /// An empty page: what a region shows when it has nothing to show.
    /// </summary>
    public partial class EmptyPage : UserControl
    {
        public EmptyPage()
        {
            InitializeComponent();
        }
    }
}
