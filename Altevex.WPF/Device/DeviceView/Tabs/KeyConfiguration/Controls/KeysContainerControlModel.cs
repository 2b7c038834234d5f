/*
 * Holds the bindable state of the panel that lists assignable keys and macros: device information,
 * the key list, the macro collection and its empty flag, a macro capability flag, and commands for
 * drag start, drop, cancel, new macro and macro management. The commands are supplied by whoever
 * builds the model; this class only stores them and raises change notifications through
 * SetProperty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Altevex.WPF.Device.DeviceView.Models;
using Altevex.WPF.Device.DeviceView.Tabs.GeneralControls;
using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls
{
    public class KeysContainerControlModel : BindableBase
    {
        private DeviceInformationControlModel _deviceInformation;
        private List<AssignableKeyModel> _assignableKeys;
        /// <summary>
        /// The start and drop commands receive the dragged AssignableKeyModel, while the cancel
        /// command takes no parameter.
        /// </summary>
        private DelegateCommand<AssignableKeyModel> _startedDraggingItem;
        private DelegateCommand<AssignableKeyModel> _droppedDraggedItem;
        private DelegateCommand _canceledDraggingItem;
        private DelegateCommand _newMacroCommand;
        private DelegateCommand _manageMacrosCommand;
        private ObservableCollection<AssignableKeyModel> _macroList;
        private bool _isMacroListEmpty;
        private bool _hasMacrosCapability;

        public DeviceInformationControlModel DeviceInformation
        {
            get => _deviceInformation;
            set => SetProperty( ref _deviceInformation, value );
        }

        /// <summary>
        /// AssignableKeys is a plain List, so bindings are notified only when the whole list is
        /// replaced, not when items inside it change.
        /// </summary>
        public List<AssignableKeyModel> AssignableKeys
        {
            get => _assignableKeys;
            set => SetProperty( ref _assignableKeys, value );
        }

        public DelegateCommand<AssignableKeyModel> StartedDraggingItem
        {
            get => _startedDraggingItem;
            set => SetProperty( ref _startedDraggingItem, value );
        }
        
        public DelegateCommand<AssignableKeyModel> DroppedDraggedItem
        {
            get => _droppedDraggedItem;
            set => SetProperty( ref _droppedDraggedItem, value );
        }
        
        public DelegateCommand CanceledDraggingItem
        {
            get => _canceledDraggingItem;
            set => SetProperty( ref _canceledDraggingItem, value );
        }

        public DelegateCommand NewMacroCommand
        {
            get => _newMacroCommand;
            set => SetProperty( ref _newMacroCommand, value );
        }

        public DelegateCommand ManageMacrosCommand
        {
            get => _manageMacrosCommand;
            set => SetProperty( ref _manageMacrosCommand, value );
        }

        /// <summary>
        /// As an ObservableCollection, item additions and removals still reach bindings on
        /// MacroList itself.
        /// </summary>
        public ObservableCollection<AssignableKeyModel> MacroList
        {
            get => _macroList;
            set
            {
                // SetProperty runs first, so the empty flag is computed from the collection now
                // stored; the flag is recomputed even when the same collection is assigned again.
                SetProperty( ref _macroList, value );
                // IsMacroListEmpty is true for an empty list and false for a non-empty one.
                // The flag is only set here; adding or
                // removing items later does not update it.
                IsMacroListEmpty = !_macroList.Any();
            }
        }

        public bool IsMacroListEmpty
        {
            get => _isMacroListEmpty;
            set => SetProperty( ref _isMacroListEmpty, value );
        }

        /// <summary>
        /// Stored only for binding; no logic in this model reads it.
        /// </summary>
        public bool HasMacrosCapability
        {
            get => _hasMacrosCapability;
            set => SetProperty( ref _hasMacrosCapability, value );
        }
    }
}
