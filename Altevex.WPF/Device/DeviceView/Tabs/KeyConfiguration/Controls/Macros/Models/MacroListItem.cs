/*
 * Plain data for one stored macro: an id, a name and its record groups, all freely settable.
 */
using System;
using System.Collections.Generic;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models
{
    public class MacroListItem
    {
        public Guid MacroId { get; set; }
        
        public string Name { get; set; }
        
        public IEnumerable<MacroRecordGroup> MacroRecordGroupList { get; set; }
    }
}
