using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Altevex.WPF.Wpf3d
{
    /// <summary>
    /// Interaction logic for Wpf3DControl.xaml
    /// </summary>
    public partial class Wpf3DControl : UserControl
    {
        public Wpf3DControl()
        {
            InitializeComponent();

            // Must run after InitializeComponent, which loads the XAML and creates the named
            // Viewport element handed to the view model.
            InitViewModel();
        }

        private void InitViewModel()
        {
            var vm = this.DataContext as Wpf3DControlViewModel;
            // DataContext is read only once, here; if it is null or another type, or is set later,
            // no view model receives the viewport.
            if ( vm is not null )
            {
                vm.Viewport = this.Viewport;
            }
        }
    }
}
