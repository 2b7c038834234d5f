/*
 * A user control that takes a CustomLightsNameControlModel through the CustomLightsName dependency
 * property, so that a parent view can bind one in.
 */
using System.Windows;
using System.Windows.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    /// <summary>
    /// Interaction logic for CustomLightsNameControl.xaml
    /// </summary>
    public partial class CustomLightsNameControl : UserControl
    {
        public CustomLightsNameControl()
        {
            InitializeComponent();
        }

        public CustomLightsNameControlModel CustomLightsName
        {
            get { return (CustomLightsNameControlModel)GetValue(CustomLightsNameProperty); }
            set { SetValue(CustomLightsNameProperty, value); }
        }

        /// <summary>
        /// The registered name matches the CLR wrapper's name. The default is null, and no change
        /// callback is attached.
        /// </summary>
        public static readonly DependencyProperty CustomLightsNameProperty =
            DependencyProperty.Register("CustomLightsName", typeof(CustomLightsNameControlModel),
              typeof(CustomLightsNameControl), new PropertyMetadata(null));
    }
}
