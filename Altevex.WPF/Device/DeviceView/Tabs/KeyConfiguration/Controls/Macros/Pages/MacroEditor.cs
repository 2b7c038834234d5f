using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Pages
{
    /// <summary>
    /// Interaction logic for MacroEditor.xaml
    /// </summary>
    public partial class MacroEditor : UserControl
    {
        public MacroEditor()
        {
            // Loads MacroEditor.xaml; named elements stay null before this call.
            InitializeComponent();
        }

        /// <summary>
        /// Each key press and release goes to the recorder while it records.
        /// </summary>
        private void Editor_Key(object sender, KeyEventArgs e)
        {
            if (DataContext is MacroEditorViewModel viewModel && viewModel.RecordKeyCommand.CanExecute(e))
                viewModel.RecordKeyCommand.Execute(e);
        }
    }
}
