/*
 * A user control whose code only loads its XAML-defined layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    /// <summary>
    /// Interaction logic for ColorPickerKnobControl.xaml
    /// </summary>
    public partial class ColorPickerKnobControl : UserControl
    {
        public ColorPickerKnobControl()
        {
            InitializeComponent();
        }
    }
}
