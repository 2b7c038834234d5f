/*
 * Hosts a settings flyout whose content comes from a SettingsFlyoutControlModel set through
 * SettingsBoxModel. The class only registers that property and loads its markup.
 */
using System.Windows;
using System.Windows.Controls;
using Altevex.Controls.Atoms;

namespace Altevex.Controls.Molecules
{
    /// <summary>
    /// Interaction logic for SettingsFlyoutControl.xaml
    /// </summary>
    public partial class SettingsFlyoutControl : UserControl
    {
        /// <summary>
        /// Null by default, so the flyout has no model until one is set or bound.
        /// </summary>
        public static readonly DependencyProperty SettingsBoxModelProperty = DependencyProperty.Register(
           nameof(SettingsBoxModel), typeof(SettingsFlyoutControlModel), typeof(SettingsFlyoutControl), new PropertyMetadata(null));

        public SettingsFlyoutControlModel SettingsBoxModel
        {
            get { return (SettingsFlyoutControlModel)GetValue(SettingsBoxModelProperty); }
            set { SetValue(SettingsBoxModelProperty, value); }
        }

        public SettingsFlyoutControl()
        {
            InitializeComponent();
        }
    }
}
