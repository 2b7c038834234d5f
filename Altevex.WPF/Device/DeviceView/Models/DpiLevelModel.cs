using System.Windows.Media;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Models
{
    /// <summary>
    /// One DPI level: its X value, its Y value when it differs from X (null otherwise), its knob
    /// colour and whether it is the device's current level.
    /// </summary>
    public class DpiLevelModel : BindableBase
    {
        private bool _isCurrent;
        private int _valueX;
        private int? _valueY;
        private Color _color;

        public bool IsCurrent { get => _isCurrent; set => SetProperty(ref _isCurrent, value); }

        public int ValueX { get => _valueX; set => SetProperty(ref _valueX, value); }

        public int? ValueY { get => _valueY; set => SetProperty(ref _valueY, value); }

        public Color Color { get => _color; set => SetProperty(ref _color, value); }
    }
}
