/*
 * Changes the Speed of a LightFXSpeedControlModel from plus and minus buttons and a slider. Button
 * changes are kept within SpeedMin to SpeedMax. After each change, SetSpeed passes the value to
 * the model's SpeedChangeCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    /// <summary>
    /// Interaction logic for LightFXSpeedControl.xaml
    /// </summary>
    public partial class LightFXSpeedControl : UserControl
    {
        public static readonly DependencyProperty SpeedControlModelProperty =
            DependencyProperty.Register(nameof(LightFXSpeedControlModel), typeof(LightFXSpeedControlModel),
                typeof(LightFXSpeedControl));

        public LightFXSpeedControlModel LightFXSpeedControlModel
        {
            get { return (LightFXSpeedControlModel)GetValue(SpeedControlModelProperty); }
            set { SetValue(SpeedControlModelProperty, value); }
        }

        /// <summary>
        /// Speed range and button step used by the click handlers.
        /// </summary>
        public const double SpeedMax = 1;
        public const double SpeedMin = 0;
        public const double SpeedIncrement = 0.1;

        public LightFXSpeedControl()
        {
            InitializeComponent();
        }

        private void SetSpeed()
        {
            // Executes only when a command is set and its CanExecute accepts the current Speed;
            // otherwise the change stays in the model alone.
            if (LightFXSpeedControlModel.SpeedChangeCommand?.CanExecute(LightFXSpeedControlModel.Speed) == true)
            {
                LightFXSpeedControlModel.SpeedChangeCommand.Execute(LightFXSpeedControlModel.Speed);
            }
        }

        private void PlusButton_Click(object sender, RoutedEventArgs e)
        {
            LightFXSpeedControlModel.Speed += SpeedIncrement;
            // Clamps at the top, e.g. 0.95 plus 0.1 gives 1.05, which becomes 1.0.
            if (LightFXSpeedControlModel.Speed > SpeedMax)
            {
                LightFXSpeedControlModel.Speed = 1.0;
            }
            SetSpeed();
        }

        private void MinusButton_Click(object sender, RoutedEventArgs e)
        {

            LightFXSpeedControlModel.Speed -= SpeedIncrement;
            // Clamps at zero, e.g. 0.05 minus 0.1 becomes 0.
            if (LightFXSpeedControlModel.Speed < 0)
            {
                LightFXSpeedControlModel.Speed = 0;
            }
            SetSpeed();
        }

        /// <summary>
        /// The slider reports its speed once the mouse is released.
        /// </summary>
        private void SpeedSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            SetSpeed();
        }


    }
}
