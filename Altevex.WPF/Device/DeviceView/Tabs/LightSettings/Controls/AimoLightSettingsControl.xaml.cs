/*
 * A user control that takes an AimoLightSettingsModel through a dependency property, so that a
 * parent view can bind a model into it.
 */
using Altevex.SharedCore.Entities;
using System.Windows;
using System.Windows.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    /// <summary>
    /// Interaction logic for AimoLightSettingsControl.xaml
    /// </summary>
    public partial class AimoLightSettingsControl : UserControl
    {
        public AimoLightSettingsControl()
        {
            InitializeComponent();
        }

        public AimoLightSettingsModel AimoLightSettingsModel
        {
            get { return (AimoLightSettingsModel)GetValue(AimoLightSettingsModelProperty); }
            set { SetValue(AimoLightSettingsModelProperty, value); }
        }

        /// <summary>
        /// This is registered with a null default and no change callback. Assigning a model
        /// therefore runs no code in this class.
        /// </summary>
        public static readonly DependencyProperty AimoLightSettingsModelProperty =
            DependencyProperty.Register("AimoLightSettingsModel", typeof(AimoLightSettingsModel),
              typeof(AimoLightSettingsControl), new PropertyMetadata(null));
    }
}
