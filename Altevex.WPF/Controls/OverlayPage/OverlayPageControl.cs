using System.Windows.Controls;

namespace Altevex.WPF.Controls.OverlayPage
{
    /// <summary>
    /// Base of the pages shown in the overlay region over the main page.
    /// </summary>
    public class OverlayPageControl : UserControl
    {
    }
}
