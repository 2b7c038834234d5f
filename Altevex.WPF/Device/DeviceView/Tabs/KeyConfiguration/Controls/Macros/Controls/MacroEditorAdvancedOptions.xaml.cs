/*
 * Hosts the advanced-options panel of the macro editor and exposes its view model as a dependency
 * property, so the parent view can bind the model that the XAML then reads.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Controls
{
    /// <summary>
    /// Interaction logic for MacroEditorAdvancedOptions.xaml
    /// </summary>
    public partial class MacroEditorAdvancedOptions : UserControl
    {
        public MacroEditorAdvancedOptions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered without metadata, so the default is null and nothing runs when the value
        /// changes; bindings in the XAML must cope with a null model.
        /// </summary>
        public static readonly DependencyProperty MacroEditorAdvancedOptionsControlModelProperty =
            DependencyProperty.Register("MacroEditorAdvancedOptionsControlModel", typeof(MacroEditorAdvancedOptionsControlModel),
                typeof(MacroEditorAdvancedOptions));

        public MacroEditorAdvancedOptionsControlModel MacroEditorAdvancedOptionsControlModel
        {
            get { return (MacroEditorAdvancedOptionsControlModel)GetValue(MacroEditorAdvancedOptionsControlModelProperty); }
            set { SetValue(MacroEditorAdvancedOptionsControlModelProperty, value); }
        }
    }
}
