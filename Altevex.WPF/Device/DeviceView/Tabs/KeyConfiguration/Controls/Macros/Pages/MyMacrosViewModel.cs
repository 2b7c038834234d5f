/*
 * Backs the saved-macro list page: each navigation here rebuilds MacroList from
 * IMacroStorageProvider, mapping every stored macro to a MacroListItem with its record groups, and
 * then selects the first entry. The new, duplicate and delete commands act on that list and on the
 * current selection. New and duplicate navigate the shared editor region to the macro editor, and
 * duplicate passes the selected item's groups as a navigation parameter. Delete removes the macro
 * from storage before removing it from the list, and IsMacroListLoaded stays false until every
 * item has been added.
 */
using Altevex.AltevexApplication.Abstractions;
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models;
using Altevex.WPF.WpfApplication.UiEvents;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Pages
{
    public class MyMacrosViewModel : BindableBase, INavigationAware
    {
        private readonly ILogger<MyMacrosViewModel> _logger;
        private readonly IRegionManager _regionManager;
        private readonly IMacroStorageProvider _macroStorageProvider;
        private readonly IEventAggregator _eventAggregator;
        
        private bool _isMacroListLoaded;
        private ObservableCollection<MacroListItem> _macroList;
        private MacroListItem _selectedMacro;
        private DelegateCommand _newMacroCommand;

        public MyMacrosViewModel(ILogger<MyMacrosViewModel> logger, IRegionManager regionManager, 
            IMacroStorageProvider macroStorageProvider, IEventAggregator eventAggregator)
        {
            _logger = logger;
            _regionManager = regionManager;
            _macroStorageProvider = macroStorageProvider;
            _eventAggregator = eventAggregator;
            // The async delete is wrapped in a lambda because DelegateCommand takes a synchronous
            // action.
            DeleteCommand = new DelegateCommand(async() => { await DeleteMacro();});
            DuplicateMacroCommand = new DelegateCommand(DuplicateMacro);
            NewMacroCommand = new DelegateCommand(NavigateToEditor);
        }

        /// <summary>
        /// No parameters are passed, so the editor keeps whatever recorder model it already holds
        /// instead of loading a duplicate.
        /// </summary>
        private void NavigateToEditor()
        {
            _regionManager.RequestNavigate(NavigationRegions.MacroEditorMainRegion, NavigationPages.MacroEditor);
        }

        #region Properties
        public bool IsMacroListLoaded
        {
            get => _isMacroListLoaded;
            set => SetProperty(ref _isMacroListLoaded, value);
        }

        public DelegateCommand DuplicateMacroCommand { get; private set; }
        #endregion

        #region INavigationAware Impl
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// The flag is cleared and a new collection is assigned before loading, so a repeat visit
        /// does not append to the old items; the first item, or null for an empty store, is
        /// selected only after loading finishes.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            IsMacroListLoaded = false;
            MacroList = new ObservableCollection<MacroListItem>();
            await GetAllMacros();
            SelectedMacro = MacroList.FirstOrDefault();
        }

        #endregion

        /// <summary>
        /// Adds to whatever MacroList currently holds, so callers must supply a fresh collection
        /// first, as OnNavigatedTo does.
        /// </summary>
        private async Task GetAllMacros()
        {
            var storedMacros = await _macroStorageProvider.GetAllMacros();

            foreach (var macro in storedMacros)
            {
                MacroListItem macroListItem = new MacroListItem
                {
                    MacroId = macro.MacroId,
                    Name = macro.FunctionName,
                    MacroRecordGroupList = MacroMapper.MapMacro(macro)
                };

                MacroList.Add(macroListItem);
            }
            IsMacroListLoaded = true;
        }

        public ObservableCollection<MacroListItem> MacroList
        {
            get => _macroList;
            set => SetProperty(ref _macroList, value);
        }

        public MacroListItem SelectedMacro
        {
            get => _selectedMacro;
            set => SetProperty(ref _selectedMacro, value);
        }

        public DelegateCommand DeleteCommand { get; private set; }

        public DelegateCommand NewMacroCommand
        {
            get => _newMacroCommand;
            set => SetProperty(ref _newMacroCommand, value);
        }

        /// <summary>
        /// Does nothing without a selection. When storage reports failure, the list and selection
        /// stay unchanged.
        /// </summary>
        private async Task DeleteMacro()
        {
            if (SelectedMacro == null)
            {
                return;
            }

            // RemoveMacro reports success as a bool; on false, the error is logged with the id and
            // nothing else changes.
            if (!await _macroStorageProvider.RemoveMacro(SelectedMacro.MacroId))
            {
                _logger.LogError($"deleting macro with id '{SelectedMacro.MacroId}' failed");
                return;
            }
            // After removal, the first remaining item, or null when none remain, becomes selected,
            // and other views are told that the stored list has changed.
            MacroList.Remove(SelectedMacro);
            SelectedMacro = MacroList.FirstOrDefault();
            _eventAggregator.GetEvent<MacroListUpdatedEvent>().Publish();
        }

        /// <summary>
        /// Opens the editor with the selected macro's groups under
        /// DuplicateMacroRecordGroupListParameter; the editor clears the name, so the copy is saved
        /// under a new one.
        /// </summary>
        private void DuplicateMacro()
        {
            if (SelectedMacro == null)
            {
                return;
            }
            var parameters = new NavigationParameters();
            parameters.Add(NavigationParameterKeys.DuplicateMacroRecordGroupListParameter, SelectedMacro.MacroRecordGroupList);
            _regionManager.RequestNavigate(NavigationRegions.MacroEditorMainRegion, NavigationPages.MacroEditor, parameters);
        }
    }
}
