/*
 * Drives the macro editor page. It takes a name, records key presses into groups held by
 * MacroRecorderControlModel, and stores the result through IMacroStorageProvider before navigating
 * back to the macro list. Recording is tied to the name field: a non-blank name starts it, while a
 * blank name, a focus change on the name input, a focused delay field or a change to the
 * fixed-delay option stops it. ToggleRecording is the only method here that flips the flag, and it
 * keeps the button text and the advanced options model in step. OnNavigatedTo builds the commands
 * first, because the MacroName setter re-queries them, and then loads any duplicated groups,
 * fetches existing macro names and resets the advanced options. NameInformation carries the hint
 * or error text shown for the name field, and a MacroOverlayClosedEvent resets the name and the
 * recorded groups.
 */
using Altevex.Controls.Molecules;
using Altevex.AltevexApplication.Abstractions;
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Controls;
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models;
using Altevex.WPF.WpfApplication.Localization;
using Altevex.WPF.WpfApplication.UiEvents;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Pages
{
    public class MacroEditorViewModel : BindableBase, INavigationAware
    {
        private readonly IRegionManager _regionManager;
        private readonly IMacroStorageProvider _macroStorageProvider;
        private readonly IEventAggregator _eventAggregator;
        
        private readonly ILogger<MacroEditorViewModel> _logger;

        /// <summary>
        /// Starting delay value for the advanced options model, reapplied on every navigation to
        /// this page, so a delay chosen on an earlier visit is not kept.
        /// </summary>
        private const int DefaultStaticDelay = 15;
        private MacroRecorderControlModel _macroRecorderControlModel;
        private string _macroName;
        private DelegateCommand _toggleRecordingCommand;
        private DelegateCommand _cancelCommand;
        private DelegateCommand _saveCommand;
        private DelegateCommand _clearMacroCommand;
        private DelegateCommand _stopRecordingCommand;
        private DelegateCommand<KeyEventArgs> _recordKeyCommand;
        private string _recordButtonText;
        private MacroEditorAdvancedOptionsControlModel _macroEditorAdvancedOptionsControlModel;
        private bool _isNameEntered;
        private bool _isNameInputFocused;
        private NameInformation _nameInformation;
        /// <summary>
        /// Names of all stored macros, refreshed on each navigation by GetAllMacros and always
        /// replaced as a whole list rather than edited.
        /// </summary>
        private List<string> _macroNameList;
        private bool _isInvalidName;

        public MacroEditorViewModel(IRegionManager regionManager, IMacroStorageProvider macroStorageProvider, 
            ILogger<MacroEditorViewModel> logger, IEventAggregator eventAggregator)
        {
            _regionManager = regionManager;
            _macroStorageProvider = macroStorageProvider;
            _logger = logger;
            _eventAggregator = eventAggregator;

            // Every MacroOverlayClosedEvent resets the editor through ResetMacroEditor, so the
            // next opening starts with no name and no recorded groups.
            _eventAggregator.GetEvent<MacroOverlayClosedEvent>().Subscribe(() => { ResetMacroEditor(); });
        }
        
        

        #region Interface Implementations

        /// <summary>
        /// Returning true lets Prism reuse this same instance on each navigation, which is why
        /// OnNavigatedTo keeps an existing MacroRecorderControlModel when no parameters arrive.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        { 
            // Empty by default; it is replaced only when a duplicate's groups are passed in.
            ObservableCollection<MacroRecordGroup> macroRecordGroups = new ObservableCollection<MacroRecordGroup>();
            
            // Must come first: setting MacroName below calls
            // ToggleRecordingCommand.RaiseCanExecuteChanged without a null check, and this call
            // also resets RecordButtonText to the start label.
            AssignCommands();

            // Any parameter leads to reading the group list under
            // DuplicateMacroRecordGroupListParameter, as sent by MyMacrosViewModel.DuplicateMacro,
            // and the name is cleared so the copy must be named anew.
            if (navigationContext.Parameters.Any())
            {
                macroRecordGroups = new ObservableCollection<MacroRecordGroup>(
                    navigationContext.Parameters.GetValue<IEnumerable<MacroRecordGroup>>(
                        NavigationParameterKeys.DuplicateMacroRecordGroupListParameter));

                MacroRecorderControlModel = new MacroRecorderControlModel(macroRecordGroups);
                // Clearing the name shows the hint on the current NameInformation, if there is
                // one, and calls StopRecording on the model created just above.
                MacroName = string.Empty;
            }
            
            // Refreshes MacroNameList with the names of all stored macros.
            GetAllMacros().Await(true);

            // Recreated on every navigation, so the delay returns to DefaultStaticDelay and the
            // fixed-delay option returns to that model's default.
            MacroEditorAdvancedOptionsControlModel = new MacroEditorAdvancedOptionsControlModel(DefaultStaticDelay)
            {
                FixedDelayChangedCommand = FixedDelayActivatedChanged
            };

            // Without parameters, an instance reused by Prism keeps its previous model and
            // recorded groups; only the first visit creates one here.
            if (MacroRecorderControlModel == null)
            {
                MacroRecorderControlModel = new MacroRecorderControlModel(macroRecordGroups);
            }

            // Reattached on every visit because the model may have just been replaced above.
            MacroRecorderControlModel.DelayGotFocusCommand = new DelegateCommand(DelayGotFocus);

            // With no name yet, a fresh hint is shown and focus is requested for the name field;
            // setting IsNameInputFocused also stops any running recording.
            if (string.IsNullOrEmpty(MacroName))
            {
                NameInformation = new NameInformation();
                NameInformation.ShowInfo(Assignments.MacroManager_MacroRecorder_Name_Hint);
                IsNameInputFocused = true;
            }
        }

        #endregion

        #region Command Impl

        private void AssignCommands()
        {
            // The user can toggle recording only once a non-blank name exists.
            ToggleRecordingCommand = new DelegateCommand(ToggleRecording, () => IsNameEntered);
            ClearMacroCommand = new DelegateCommand(ClearMacro, CanClearMacro);
            // Cancel runs the same swap as ClearMacro but has no can-execute guard, so it is
            // always enabled.
            CancelCommand = new DelegateCommand(ClearMacro);
            StopRecordingCommand = new DelegateCommand(StopRecording);
            RecordButtonText = Assignments.MacroManager_MacroRecorder_StartRecordingButton;

            // Save shares CanClearMacro, so it is enabled only with a non-blank name and at least
            // one recorded group.
            SaveCommand = new DelegateCommand(SaveMacro, CanClearMacro);

            // Key presses are recorded only while the model reports that it is recording.
            RecordKeyCommand = new DelegateCommand<KeyEventArgs>(RecordKey, b => MacroRecorderControlModel.IsRecording); 
        }
        
        
        /// <summary>
        /// Hands the key to the model together with the current delay value and the fixed-delay
        /// flag. When the model reports that it recorded the key, Clear and Save are re-queried
        /// because the group list may have just become non-empty. The event is then marked handled,
        /// so the key goes no further along WPF routing.
        /// </summary>
        private void RecordKey(KeyEventArgs keyEventArgs)
        {
            if (MacroRecorderControlModel.RecordKey(keyEventArgs, MacroEditorAdvancedOptionsControlModel.DelayValue,
                MacroEditorAdvancedOptionsControlModel.IsFixedDelayActivated))
            {
                ClearMacroCommand?.RaiseCanExecuteChanged();
                SaveCommand?.RaiseCanExecuteChanged();

                keyEventArgs.Handled = true;
            }
        }
        
        /// <summary>
        /// True only when IsNameEntered is set and MacroRecordGroups has at least one entry; a
        /// valid name with an empty recording keeps Clear and Save disabled.
        /// </summary>
        private bool CanClearMacro() => IsNameEntered && MacroRecorderControlModel.MacroRecordGroups.Any();

        /// <summary>
        /// Swaps in a new collection instead of clearing, so bindings see a property change.
        /// SaveCommand is re-queried here as well.
        /// </summary>
        private void ClearMacro()
        {
            MacroRecorderControlModel.MacroRecordGroups = new ObservableCollection<MacroRecordGroup>();

            ClearMacroCommand.RaiseCanExecuteChanged();
            SaveCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Turns recording off through ToggleRecording and does nothing when there is no model yet
        /// or recording is already off, which lets the name, focus and fixed-delay handlers call it
        /// unconditionally.
        /// </summary>
        private void StopRecording()
        {
            if(MacroRecorderControlModel == null)
            {
                return;
            }

            if (!MacroRecorderControlModel.IsRecording)
            {
                return;
            }

            ToggleRecording();
        }

        /// <summary>
        /// A delay field getting focus ends an active recording; when idle, it leaves the state
        /// alone.
        /// </summary>
        private void DelayGotFocus()
        {
            if (MacroRecorderControlModel.IsRecording)
            {
                ToggleRecording();
            }
        }

        /// <summary>
        /// Flips the recording flag and keeps the button label and the advanced options model's
        /// IsRecording in step with it; the name is not checked here, so callers rely on
        /// ToggleRecordingCommand's guard or their own checks.
        /// </summary>
        private void ToggleRecording()
        {
            MacroRecorderControlModel.IsRecording = !MacroRecorderControlModel.IsRecording;
            RecordButtonText = MacroRecorderControlModel.IsRecording
                ? Assignments.MacroManager_MacroRecorder_StopRecordingButton
                : Assignments.MacroManager_MacroRecorder_StartRecordingButton;

            MacroEditorAdvancedOptionsControlModel.IsRecording = MacroRecorderControlModel.IsRecording;

            // Ending a recording stops the model's real-delay stopwatch if it is still running;
            // starting a recording leaves the stopwatch untouched here.
            if (!MacroRecorderControlModel.IsRecording && MacroRecorderControlModel.GetRealDelayStopwatch().IsRunning)
            {
                MacroRecorderControlModel.GetRealDelayStopwatch().Stop();
            }

            ClearMacroCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Switching fixed delay on passes the current DelayValue (15 right after navigation) with
        /// true to SetDelayForRecords, while switching it off passes 0 and false. Any running
        /// recording is then stopped.
        /// </summary>
        private void FixedDelayActivatedChanged(bool isFixedDelayActivated)
        {
            if (isFixedDelayActivated)
            {
                MacroRecorderControlModel.SetDelayForRecords(MacroEditorAdvancedOptionsControlModel.DelayValue, true);
            }
            else
            {
                MacroRecorderControlModel.SetDelayForRecords(0, false);
            }

            StopRecording();
        }

        /// <summary>
        /// As an async void method it cannot be awaited by the command, so failures are caught and
        /// logged here; a failed store leaves the name and the page unchanged and publishes
        /// nothing.
        /// </summary>
        private async void SaveMacro()
        {
            try
            {
                // Maps the current groups into a storage object and stamps it with the entered
                // name; the name is not checked against MacroNameList here.
                var macroDto = MacroMapper.MapMacro(MacroRecorderControlModel.MacroRecordGroups, true);

                macroDto.FunctionName = MacroName;
            
                await _macroStorageProvider.StoreMacro(macroDto);
                
                // Views subscribed to MacroListUpdatedEvent learn that the stored set has changed.
                _eventAggregator.GetEvent<MacroListUpdatedEvent>().Publish();

                // Clearing the name runs the MacroName setter, which shows the hint and stops
                // recording; HideInfo then hides that hint again. The recorded groups are left as
                // they are.
                MacroName = string.Empty;
                
                NameInformation.HideInfo();
                
                // Returns the editor region to the macro list, whose OnNavigatedTo reloads its
                // items from storage.
                _regionManager.RequestNavigate(NavigationRegions.MacroEditorMainRegion, NavigationPages.MyMacros);
            }
            catch (Exception e)
            {
                _logger.LogError(e,"Error occured while saving new macro");
            }
        }

        /// <summary>
        /// Collects the FunctionName of every stored macro in the order storage returns them,
        /// duplicates and nulls included, and assigns a new list so bindings are notified; an empty
        /// store gives an empty list.
        /// </summary>
        private async Task GetAllMacros()
        {
            var allMacros = await _macroStorageProvider.GetAllMacros();

            var allMacroNames = new List<string>();
            foreach (var macroDto in allMacros)
            {
                allMacroNames.Add(macroDto.FunctionName);
            }

            MacroNameList = allMacroNames;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the macro recorder control model.
        /// </summary>
        public MacroRecorderControlModel MacroRecorderControlModel
        {
            get => _macroRecorderControlModel;
            set => SetProperty(ref _macroRecorderControlModel, value);
        }

        /// <summary>
        /// Gets or sets the macro name.
        /// </summary>
        public string MacroName
        {
            get => _macroName;
            set
            {
                // IsNameEntered follows the whitespace test, so a name of only spaces counts as no
                // name; the rest of the setter runs on every assignment, even when SetProperty
                // finds the value unchanged.
                SetProperty(ref _macroName, value);
                IsNameEntered = !string.IsNullOrWhiteSpace(MacroName);
                ToggleRecordingCommand.RaiseCanExecuteChanged();

                // A non-blank edit starts recording if it is not already running, so later
                // keystrokes in the name box do not flip the state.
                if (IsNameEntered)
                {
                    NameInformation.HideInfo();
                    
                    SaveCommand?.RaiseCanExecuteChanged();
                    if (!MacroRecorderControlModel.IsRecording)
                    {
                        ToggleRecording();
                    }
                }
                else
                {
                    NameInformation?.ShowInfo(Assignments.MacroManager_MacroRecorder_Name_Hint);
                    // A blank name ends recording, so keys are not captured while the macro has no
                    // name.
                    StopRecording();
                }
            }
        }
        
        /// <summary>
        /// Runs on MacroOverlayClosedEvent. Unlike ClearMacro, it empties the existing collection
        /// in place. NameInformation is replaced before MacroName is cleared, so the setter's hint
        /// lands on the new object.
        /// </summary>
        private void ResetMacroEditor()
        {
            MacroRecorderControlModel.MacroRecordGroups.Clear();
            NameInformation = new NameInformation();
            MacroName = string.Empty;
        }
        
        public DelegateCommand ToggleRecordingCommand
        {
            get => _toggleRecordingCommand;
            set => SetProperty(ref _toggleRecordingCommand, value);
        }

        public DelegateCommand CancelCommand
        {
            get => _cancelCommand;
            set => SetProperty(ref _cancelCommand, value);
        }

        public DelegateCommand SaveCommand
        {
            get => _saveCommand;
            set => SetProperty(ref _saveCommand, value);
        }

        public DelegateCommand ClearMacroCommand
        {
            get => _clearMacroCommand;
            set => SetProperty(ref _clearMacroCommand, value);
        }

        public DelegateCommand StopRecordingCommand
        {
            get => _stopRecordingCommand;
            set => SetProperty(ref _stopRecordingCommand, value);
        }

        public DelegateCommand<KeyEventArgs> RecordKeyCommand
        {
            get => _recordKeyCommand;
            set => SetProperty(ref _recordKeyCommand, value);
        }

        /// <summary>
        /// Gets or sets the button text for recording the macro.
        /// </summary>
        public string RecordButtonText
        {
            get => _recordButtonText;

            // Every label is stored in upper case, so bindings always show the resource text in
            // capitals.
            set => SetProperty(ref _recordButtonText, value.ToUpper());
        }

        /// <summary>
        /// Gets or sets the macro editor advanced options control model.
        /// </summary>
        public MacroEditorAdvancedOptionsControlModel MacroEditorAdvancedOptionsControlModel
        {
            get => _macroEditorAdvancedOptionsControlModel;
            set => SetProperty(ref _macroEditorAdvancedOptionsControlModel, value);
        }

        /// <summary>
        /// Derived from MacroName by its setter; it gates recording, Clear and Save.
        /// </summary>
        public bool IsNameEntered
        {
            get => _isNameEntered;
            set => SetProperty(ref _isNameEntered, value);
        }

        public bool IsNameInputFocused
        {
            get => _isNameInputFocused;
            set
            {
                SetProperty(ref _isNameInputFocused, value);
                // Any focus change on the name input, gained or lost, stops an active recording.
                StopRecording();
            }
        }

        /// <summary>
        /// Gets or sets the name information.
        /// </summary>
        /// <value>
        /// The name information.
        /// </value>
        public NameInformation NameInformation
        {
            get => _nameInformation;
            set => SetProperty(ref _nameInformation, value);
        }

        /// <summary>
        /// Gets or sets the macro name list. Contains all created macro names.
        /// </summary>
        /// <value>
        /// The macro name list.
        /// </value>
        public List<string> MacroNameList
        {
            get => _macroNameList;
            set => SetProperty(ref _macroNameList, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the entered macro name is valid or not.
        /// </summary>
        /// <value>
        /// <c>True</c> if the entered name is invalid; otherwise <c>false</c>.
        /// </value>
        public bool IsInvalidName
        {
            get => _isInvalidName;
            // An invalid name shows the name-in-use error and skips the hint logic; a valid one
            // hides the message when a name exists, or brings back the hint when the name is
            // blank.
            set
            {
                SetProperty(ref _isInvalidName, value);
                
                if (_isInvalidName)
                {
                    NameInformation.ShowError(Assignments.MacroManager_NoMacroMenu_MacroNameInUse);
                    return;
                }

                if (IsNameEntered)
                {
                    NameInformation.HideInfo();
                }
                else
                {
                    NameInformation?.ShowInfo(Assignments.MacroManager_MacroRecorder_Name_Hint);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Message state for the name field: ShowError and ShowInfo each set the text, the kind and the
    /// visibility together, while HideInfo changes only the visibility.
    /// </summary>
    public class NameInformation : BindableBase
    {
        private string _informationText;
        private InformationType _informationType;
        private bool _isShowingInformationText;

        /// <summary>
        /// Gets or sets the text of the information.
        /// </summary>
        /// <value>
        /// The text of the information.
        /// </value>
        public string InformationText
        {
            get => _informationText;
            set => SetProperty(ref _informationText, value);
        }

        /// <summary>
        /// Gets or sets the type of the information. Error, Hint, etc.
        /// </summary>
        /// <value>
        /// The type of the information.
        /// </value>
        public InformationType InformationType
        {
            get => _informationType;
            set => SetProperty(ref _informationType, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the information text is shown.
        /// </summary>
        /// <value>
        /// <c>True</c> if the information text is shown; otherwise <c>false</c>.
        /// </value>
        public bool IsShowingInformationText
        {
            get => _isShowingInformationText;
            set => SetProperty(ref _isShowingInformationText, value);
        }

        /// <summary>
        /// Shows the message as an error.
        /// </summary>
        /// <param name="message">The message.</param>
        public void ShowError(string message)
        {
            InformationText = message;
            InformationType = InformationType.Error;
            IsShowingInformationText = true;
        }

        /// <summary>
        /// Shows the message as a hint.
        /// </summary>
        /// <param name="message">The message.</param>
        public void ShowInfo(string message)
        {
            InformationText = message;
            InformationType = InformationType.Hint;
            IsShowingInformationText = true;
        }

        /// <summary>
        /// Hides the information message.
        /// </summary>
        public void HideInfo()
        {
            // Text and type are kept, and the next ShowError or ShowInfo overwrites them.
            IsShowingInformationText = false;
        }
    }
}
