/*
 * A user control that takes a CustomLightSettingsControlModel through the CustomLightSettingsModel
 * dependency property, so that a parent can bind one in.
 */
using System.Windows;
using System.Windows.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    /// <summary>
    /// Interaction logic for CustomLightSettingsControl.xaml
    /// </summary>
    public partial class CustomLightSettingsControl : UserControl
    {
        public CustomLightSettingsControl()
        {
            InitializeComponent();
        }

        public CustomLightSettingsControlModel CustomLightSettingsModel
        {
            get { return (CustomLightSettingsControlModel)GetValue(CustomLightSettingsModelProperty); }
            set { SetValue(CustomLightSettingsModelProperty, value); }
        }

        /// <summary>
        /// The registered name matches the CLR wrapper's name, which bindings rely on. The default
        /// is null, and no change callback runs when the value is set.
        /// </summary>
        public static readonly DependencyProperty CustomLightSettingsModelProperty =
            DependencyProperty.Register("CustomLightSettingsModel", typeof(CustomLightSettingsControlModel),
              typeof(CustomLightSettingsControl), new PropertyMetadata(null));
    }
}
