using System.Windows.Controls;
using Prism.Mvvm;

namespace Altevex.WPF.Wpf3d
{
    /// <summary>
    /// View model of the 3D device control; the control hands it the viewport the device views are
    /// drawn in.
    /// </summary>
    public class Wpf3DControlViewModel : BindableBase
    {
        private Viewport3D _viewport;

        public Viewport3D Viewport
        {
            get => _viewport;
            set => SetProperty(ref _viewport, value);
        }
    }
}
