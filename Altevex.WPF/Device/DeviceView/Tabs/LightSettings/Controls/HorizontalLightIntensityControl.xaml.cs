/*
 * Adjusts a LightIntensityControlModel from plus and minus buttons, an on/off toggle and a slider,
 * and calls SetIntensity after each change so the model applies it. Both buttons also switch the
 * light on and snap Intensity to multiples of IntensityIncrement.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    /// <summary>
    /// Interaction logic for HorizontalLightIntensityControl.xaml
    /// </summary>
    public partial class HorizontalLightIntensityControl : UserControl
    {
        public static readonly DependencyProperty LightIntensityControlModelProperty =
            DependencyProperty.Register(nameof(LightIntensityControlModel), typeof(LightIntensityControlModel),
                typeof(HorizontalLightIntensityControl));

        public LightIntensityControlModel LightIntensityControlModel
        {
            get { return (LightIntensityControlModel)GetValue(LightIntensityControlModelProperty); }
            set { SetValue(LightIntensityControlModelProperty, value); }
        }

        private const float IntensityIncrement = 0.05f;

        public HorizontalLightIntensityControl()
        {
            InitializeComponent();
        }
        private void PlusButton_Click(object sender, RoutedEventArgs e)
        {
            LightIntensityControlModel.Enabled = true;

            // Decimal arithmetic gives an exact remainder. A value between steps rounds up to the
            // next multiple, e.g. 0.12 has remainder 0.02 and gains 0.03 to reach 0.15, while 0.15
            // gains a full 0.05.
            var remainder = (decimal)LightIntensityControlModel.Intensity % (decimal)IntensityIncrement;
            if (remainder != 0)
            {
                LightIntensityControlModel.Intensity += (double)((decimal)IntensityIncrement - remainder);
            }
            else
            {
                LightIntensityControlModel.Intensity += IntensityIncrement;
            }

            LightIntensityControlModel.SetIntensity();
        }

        private void MinusButton_Click(object sender, RoutedEventArgs e)
        {
            LightIntensityControlModel.Enabled = true;

            // A value between steps rounds down to the previous multiple, e.g. 0.12 loses about
            // 0.02 to reach 0.10; otherwise it steps down a full increment. No range limit is
            // applied here.
            var remainder = LightIntensityControlModel.Intensity % IntensityIncrement;
            if (remainder != 0)
            {
                LightIntensityControlModel.Intensity -= remainder;
            }
            else
            {
                LightIntensityControlModel.Intensity -= IntensityIncrement;
            }

            LightIntensityControlModel.SetIntensity();
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton toggle)
            {

                // A null IsChecked counts as off.
                LightIntensityControlModel.Enabled = toggle.IsChecked == true;
                LightIntensityControlModel.SetIntensity();
            }
        }

        /// <summary>
        /// Applies the intensity when the mouse is released over the slider, not on every value
        /// change.
        /// </summary>
        private void IntensitySlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            LightIntensityControlModel.SetIntensity();
        }
    }
}
