/*
 * A WPF user control that exposes a bindable list of MacroFlyoutControlModel items, letting XAML
 * supply the models its flyout content shows.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Pages;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros
{
	/// <summary>
	/// Interaction logic for MacroFlyoutControl.xaml
	/// </summary>
	public partial class MacroFlyoutControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the value starts as null and no change callback runs
        /// when it is set.
        /// </summary>
        public static readonly DependencyProperty FlyoutContentControlModelProperty = DependencyProperty.Register("FlyoutContentControlModel", typeof(List<MacroFlyoutControlModel>), typeof(MacroFlyoutControl));
        public List<MacroFlyoutControlModel> FlyoutContentControlModel
        {
            // Returns null until a value is set or bound.
            get => (List<MacroFlyoutControlModel>)GetValue(FlyoutContentControlModelProperty);
            set => SetValue(FlyoutContentControlModelProperty, value);
        }

        public MacroFlyoutControl()
        {
            InitializeComponent();
        }
    }
}
