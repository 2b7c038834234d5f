/*
 * Handles deactivation for a light effect list bound to LightFXControlModel. A close button click
 * and a mouse-up on the deactivate region both run DeactivateCustomLightEffectCommand with the
 * effect in the sender's DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    /// <summary>
    /// Interaction logic for LightFXControl.xaml
    /// </summary>

    public partial class LightFXControl : UserControl
    {
        public static readonly DependencyProperty LightFXProperty =
            DependencyProperty.Register(nameof(LightFX), typeof(LightFXControlModel),
                typeof(LightFXControl));

        public LightFXControlModel LightFX
        {
            get { return (LightFXControlModel)GetValue(LightFXProperty); }
            set { SetValue(LightFXProperty, value); }
        }

        public LightFXControl()
        {
            InitializeComponent();
        }

        private void DeactivateRegion_MouseUp(object sender, MouseButtonEventArgs e) 
        {
            // MouseButtonEventArgs is a RoutedEventArgs, so the region reuses the button handler
            // unchanged.
            DeactivateBtnClose_Click(sender, e);
        }

        private void DeactivateBtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when the sender's DataContext is a LightFXModel. Marking the event handled
            // stops it from bubbling to ancestor elements, even when no command is set.
            if (sender is FrameworkElement frameworkElement && frameworkElement.DataContext is LightFXModel lightFX)
            {
                LightFX.DeactivateCustomLightEffectCommand?.Execute(lightFX);
                e.Handled = true;
            }
        }

    }
}
