using System.Collections.Generic;
using Altevex.SharedCore.Entities.KeyAssignment;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls
{
    /// <summary>
    /// An entry of the assignment list: a group with its children, or one assignment that can be
    /// dragged onto a key. Icon is the assignment's code point in the icon font.
    /// </summary>
    public class AssignableKeyModel : BindableBase
    {
        private bool _isExpanded;

        public string Title { get; set; }

        public IKeyAssignment KeyAssignment { get; set; }

        public int Icon { get; set; }

        public List<AssignableKeyModel> Children { get; set; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }
    }
}
