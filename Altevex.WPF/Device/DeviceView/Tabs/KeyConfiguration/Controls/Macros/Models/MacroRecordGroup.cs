/*
 * Bindable group of macro records with a GroupDelay record that stays null until assigned. The
 * constructor starts the group with an empty collection. Replacing MacroRecords or GroupDelay
 * raises a change notification, while ObservableCollection reports edits inside the collection
 * itself.
 */
using System.Collections.ObjectModel;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models
{
    public class MacroRecordGroup : BindableBase
    {
        public MacroRecordGroup()
        {
            MacroRecords = new ObservableCollection<MacroRecord>();
        }
        
        private ObservableCollection<MacroRecord> _macroRecords;
        
        private MacroRecord _groupDelay;

        public ObservableCollection<MacroRecord> MacroRecords
        {
            get => _macroRecords;
            set => SetProperty(ref _macroRecords, value);
        }

        public MacroRecord GroupDelay
        {
            get => _groupDelay;
            set => SetProperty(ref _groupDelay, value);
        }
    }
}
