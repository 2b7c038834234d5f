/*
 * Drives the device configuration screen's tab bar and profile bar. When the region navigates here
 * with a "SelectedDeviceConfiguration" parameter, MapDeviceConfiguration stores it as the current
 * state. It then builds tabs from the model's runtime type and lighting capability, builds a
 * profile control for profile-capable devices, and opens the first tab. Picking a tab reloads the
 * configuration from the application, validates it, asks the navigation coordinator to show that
 * tab, then shifts and re-renders the 3D device. While active, it handles connection and profile
 * events on the UI thread and forwards profile commands to the profile request handler.
 */
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication;
using Altevex.AltevexApplication.DeviceConfig.Models;
using Altevex.AltevexApplication.DeviceConfig.Profiles;
using Altevex.AltevexApplication.QueryDevices;
using Altevex.WPF.Device.DeviceView.Controls;
using Altevex.WPF.Device.DeviceView.Factories;
using Altevex.WPF.Device.DeviceView.Models;
using Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.Profile;
using Altevex.WPF.WpfApplication.UiEvents;
using Altevex.WPF.Wpf3d;
using Altevex.WPF.Wpf3d.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Models;
using Altevex.SharedCore.Entities;
using LightingConfiguration = Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.WPF.Abstractions;

namespace Altevex.WPF.Device.DeviceView
{
    /// <summary>
    /// Prism view model for the navigation bar; it stays subscribed to aggregator events only
    /// between OnNavigatedTo and OnNavigatedFrom.
    /// </summary>
    public class DeviceConfigurationNavigationBarViewModel : BindableBase, INavigationAware
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly INavigationCoordinator _navigationCoordinator;
        private readonly IDevice3DViewController _device3DViewController;
        private readonly IAltevexApplication _altevexApplication;
        private readonly IProfileRequestHandler _profileRequestHandler;
        private readonly ILogger<DeviceConfigurationNavigationBarViewModel> _logger;

        /// <summary>
        /// Set only by MapDeviceConfiguration. Every handler that reads DeviceId or Name from it
        /// assumes a non-null configuration already arrived through OnNavigatedTo.
        /// </summary>
        private DeviceConfigurationUiModel _currentDeviceConfigurationState;
        private readonly ILogger<ProfileViewControlModel> _profileViewLogger;
        /// <summary>
        /// Filled once from developer configuration. It only decides whether software-profile-only
        /// devices get the profile bar.
        /// </summary>
        private bool _useDevelopmentFeatures;
        private bool _showProfileBar;
        private DeviceConfigurationTabNavigationControlModel _navigationTabs;

        public DeviceConfigurationNavigationBarViewModel(
            IEventAggregator eventAggregator,
            INavigationCoordinator navigationCoordinator,
            IDevice3DViewController device3DViewController,
            IAltevexApplication altevexApplication,
            IProfileRequestHandler profileRequestHandler,
            Microsoft.Extensions.Options.IOptions<DeveloperModeConfiguration> developerModeConfiguration,
            ILogger<DeviceConfigurationNavigationBarViewModel> logger,
            ILogger<ProfileViewControlModel> profileViewLogger)
        {
            _eventAggregator = eventAggregator;
            _navigationCoordinator = navigationCoordinator;
            NavigateToProfileOperatorPageCommand =
                new DelegateCommand<string>(NavigateToProfileOperatorPage);
            _device3DViewController = device3DViewController;
            _altevexApplication = altevexApplication;
            _profileRequestHandler = profileRequestHandler;
            _logger = logger;
            UseDevelopmentFeatures = developerModeConfiguration.Value.ShowFeaturesInDevelopment;
            _profileViewLogger = profileViewLogger;
        }

        public bool UseDevelopmentFeatures
        {
            get => _useDevelopmentFeatures;
            set => SetProperty(ref _useDevelopmentFeatures, value);
        }

        public bool ShowProfileBar
        {
            get => _showProfileBar;
            set => SetProperty(ref _showProfileBar, value);
        }

        public DeviceConfigurationTabNavigationControlModel NavigationTabs
        {
            get => _navigationTabs;
            set => SetProperty(ref _navigationTabs, value);
        }

        private ProfileViewControlModel _profileViewControlModel;

        public ProfileViewControlModel ProfileViewControlModel
        {
            get => _profileViewControlModel;
            set => SetProperty(ref _profileViewControlModel, value);
        }

        /// <summary>
        /// async void, so callers such as MapDeviceConfiguration and the tab command continue as
        /// soon as the first await starts. Re-selecting the already active tab returns at once, so
        /// no reload or 3D update happens.
        /// </summary>
        private async void NavigateToConfigView(TabNavigationButtonModel tab)
        {
            if (tab.IsActive) return;

            DeviceConfiguration deviceConfiguration;
            try
            {
                // Fetches a fresh configuration by id instead of reusing the model given at
                // navigation, so the tab opens with current device data.
                deviceConfiguration =
                    await _altevexApplication.GetDeviceConfiguration(_currentDeviceConfigurationState.DeviceId);

                var supportsHardwareProfiles = deviceConfiguration?.DeviceCapabilities?.IsCapableOf("HardwareProfiles") == true;
                var supportsSoftwareProfiles = deviceConfiguration?.DeviceCapabilities?.IsCapableOf("SoftwareProfiles") == true;

                // && binds tighter than ||, so hardware-profile support alone shows the bar.
                // Software profiles need development features as well. Example: hardware false,
                // software true, development off gives false.
                ShowProfileBar = supportsHardwareProfiles || supportsSoftwareProfiles && UseDevelopmentFeatures;
            }
            catch (InvalidOperationException operationException)
            {
                // An InvalidOperationException is treated as the device having gone away. The
                // error is logged and an info flag is shown, and the active tab and 3D view stay
                // as they were.
                _logger.LogError(operationException, $"Device configuration for '{_currentDeviceConfigurationState.Name}' could not be loaded");
                _eventAggregator.GetEvent<ShowInfoFlagEvent>()
                    .Publish(new InfoFlagDetails(true, "Error loading configuration", "Device could no longer be found"));
                return;
            }
            catch (Exception exception)
            {
                // Any other failure is only logged and shows no info flag to the user. Navigation
                // is abandoned the same way.
                _logger.LogError(
                    exception, $"An unknown error occured while loading configuration for '{_currentDeviceConfigurationState.Name}'");
                return;
            }

            // The mapped model is what the tab is opened with. Its LightSettings is also what the
            // lighting check below reads.
            var configuration = ConfigViewModelFactory.MapToConfigurationModel(deviceConfiguration);

            // The lighting tab is refused when light settings are missing or set to NoConfig.
            // Other tabs skip this check and open whatever the lighting state is.
            if (tab.NavigationKey == "DeviceLightingConfigurationTab" && 
                (configuration.LightSettings == null || 
                 configuration.LightSettings.Configuration.Equals(LightingConfiguration.DeviceLightConfiguration.NoConfig)))
            {
                // The two branches differ only in the logged message. The user sees the same "make
                // sure the device is connected" flag in both cases.
                if (configuration.LightSettings == null)
                {
                    _logger.LogError($"Light settings result for device '{_currentDeviceConfigurationState.Name}' was null");
                }
                else if(configuration.LightSettings.Configuration.Equals(LightingConfiguration.DeviceLightConfiguration.NoConfig))
                {
                    _logger.LogError($"Light settings configuration result for device '{_currentDeviceConfigurationState.Name}' equals 'DeviceLightConfiguration.NoConfig'");
                }
                _eventAggregator.GetEvent<ShowInfoFlagEvent>()
                    .Publish(new InfoFlagDetails(true, "Error loading configuration", "Please make sure that the device is currently connected"));
                return;
            }
            // The tab is marked active before the coordinator navigates. The 3D shift and render
            // mode follow only after a successful navigation request.
            NavigationTabs.SetActiveTab(tab);
            _navigationCoordinator.NavigateToDeviceConfigurationTab(tab.NavigationKey, configuration);
            UpdateDeviceLeftRightOffset(tab);
            UpdateDeviceRenderModeState(tab);
        }

        /// <summary>
        /// Picks where the 3D device model sits beside the open tab. Mouse settings moves it Right,
        /// headset EQ moves it FarRight, and every other tab and device pair uses Left. Example: a
        /// keyboard on the settings tab gets Left.
        /// </summary>
        private void UpdateDeviceLeftRightOffset(TabNavigationButtonModel tab)
        {
            var devicePositionShift = DeviceShiftPositionState.Left;
            
            if (tab.NavigationKey == "DeviceSettingsConfigurationTab" &&
                _currentDeviceConfigurationState is MouseConfigurationModel)
            {
                devicePositionShift = DeviceShiftPositionState.Right;
            }
            else if (tab.NavigationKey == "DeviceEQConfigurationTab" &&
                     _currentDeviceConfigurationState is HeadsetConfigurationModel)
            {
                devicePositionShift = DeviceShiftPositionState.FarRight;

            }

            // The callback compares the reported position with the target. On a match it publishes
            // Device3DShiftAnimationFinishedEvent without going through the shift request below.
            _device3DViewController.GetDeviceShiftLeftRight(new DeviceShiftLeftRightEventArgs()
            {
                ShiftLeftRight = (leftRight) =>
                {
                    if (leftRight == devicePositionShift)
                    {
                        _eventAggregator.GetEvent<Device3DShiftAnimationFinishedEvent>().Publish();
                    }
                }
            });
            
            // Requests the shift. Its completion callback publishes the same finished event, so
            // listeners wait on one event type for both paths.
            _device3DViewController.SetDeviceShiftLeftRight(new SetDeviceShiftLeftRightEventArgs()
            {
                ShiftPosition = devicePositionShift,
                ShiftAnimationFinishedCallBack = () => { _eventAggregator.GetEvent<Device3DShiftAnimationFinishedEvent>().Publish(); }
            });
        }
        
        /// <summary>
        /// Only the keys tab renders key assignments; every other tab shows the LED-lit model.
        /// </summary>
        private void UpdateDeviceRenderModeState(TabNavigationButtonModel tab)
        {
            var renderState = tab.NavigationKey == "DeviceKeysConfigurationTab"
                ? Wpf3DDeviceViewBase.DeviceRenderModeState.KeyAssignment
                : Wpf3DDeviceViewBase.DeviceRenderModeState.LEDLit;
            _device3DViewController.SetRenderModeState(new SetRenderModeStateEventArgs()
                {RenderModeState = renderState});
        }

        /// <summary>
        /// Resets the 3D view to the "Main" identifier before leaving. Both the back button and
        /// connection events for the shown device end here.
        /// </summary>
        private void GoBack()
        {
            _device3DViewController.SetDeviceView(new SetDeviceViewEventArgs() {Identifier = "Main"});
            _navigationCoordinator.NavigateBackFromDeviceConfigurationView();
        }

        public DelegateCommand<string> NavigateToProfileOperatorPageCommand 
        { get; }

        /// <summary>
        /// Bound to NavigateToProfileOperatorPageCommand; it passes the profile name straight to
        /// the coordinator.
        /// </summary>
        private void NavigateToProfileOperatorPage(string profileName)
        {
            _navigationCoordinator.NavigateToProfileOperatorPage(profileName);
        }

        private DelegateCommand<Guid?> _createProfileCommand;

        public DelegateCommand<Guid?> CreateProfileCommand
        {
            get => _createProfileCommand;
            set => SetProperty(ref _createProfileCommand, value);
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance for every navigation to the view. That is
        /// why subscriptions are paired in OnNavigatedTo and OnNavigatedFrom.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Mirrors the three subscriptions in OnNavigatedTo. Because the instance is reused,
        /// skipping this would register the handlers again on every visit.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            _eventAggregator.GetEvent<ConnectedDeviceAddedUiEvent>().Unsubscribe(OnDeviceConnectionChanged);
            _eventAggregator.GetEvent<DeviceDisconnectedUiEvent>().Unsubscribe(OnDeviceConnectionChanged);
            _eventAggregator.GetEvent<ProfileChangedUiEvent>().Unsubscribe(OnProfileChanged);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // UIThread delivery lets the handlers set bound properties and navigate without
            // marshalling.
            _eventAggregator.GetEvent<ConnectedDeviceAddedUiEvent>().Subscribe(OnDeviceConnectionChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<DeviceDisconnectedUiEvent>().Subscribe(OnDeviceConnectionChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ProfileChangedUiEvent>().Subscribe(OnProfileChanged, ThreadOption.UIThread);
            
            // If the parameter is absent or null, nothing is mapped. The previous device state,
            // tabs and profile control stay in place.
            if (navigationContext.Parameters.TryGetValue(
                "SelectedDeviceConfiguration",
                out DeviceConfigurationUiModel selectedDeviceConfiguration))
            {
                if (selectedDeviceConfiguration != null)
                {
                    MapDeviceConfiguration(selectedDeviceConfiguration);
                }
            }
        }

        /// <summary>
        /// Both added and disconnected events arrive with a DeviceOverview and are reduced to its
        /// id.
        /// </summary>
        private void OnDeviceConnectionChanged(DeviceOverview obj)
        {
            OnDeviceConnectionChanged(obj.Id);
        }

        private void OnDeviceConnectionChanged(Guid deviceId)
        {
            // Any connection change, connect or disconnect, for the shown device sends the user
            // back to the main view. Events for other devices are ignored.
            if (_currentDeviceConfigurationState.DeviceId == deviceId)
            {
                GoBack();
            }
        }

        /// <summary>
        /// Syncs the profile bar with a profile change raised elsewhere. Software profiles are
        /// matched by ProfileId and all others by ProfileSlot. Example: a hardware change to slot 3
        /// selects the entry whose ProfileSlot is 3.
        /// </summary>
        private void OnProfileChanged(ProfileChangedUiEventParameters arg)
        {
            if (arg == null)
            {
                _logger.LogWarning("Profile change event received with a null argument");
                return;
            }
            // Null-conditional access yields null when no profile control was built, such as for a
            // device without profile capabilities. SingleOrDefault throws if two entries share the
            // matched id or slot.
            var profile =
                ProfileViewControlModel?.DeviceProfiles?.SingleOrDefault(x =>
                    arg.ProfileType == DeviceProfileType.Software
                        ? x.ProfileId == arg.DeviceConfigurationModel.DeviceProfile.ProfileId
                        : x.ProfileSlot == arg.DeviceConfigurationModel.DeviceProfile.ProfileSlot);

            if (profile is null)
            {
                return;
            }

            ProfileViewControlModel.UpdateActiveProfileInViewModel(profile);
        }

        /// <summary>
        /// Runs when the user picks a profile. The UI flags are updated first, then the device
        /// request is sent, so the bar shows the choice before the request completes.
        /// </summary>
        private void DeviceProfileChanged(DeviceProfileUiModel activeProfile)
        {
            foreach (DeviceProfileUiModel profile in ProfileViewControlModel.DeviceProfiles)
            {
                // Exactly the entries equal to activeProfile are flagged active, and all others
                // are cleared.
                profile.ProfileFunctionsControlModel.IsActive = profile.Equals(activeProfile);
            }
            
            if (activeProfile.ProfileType == DeviceProfileType.Software)
            {
                // Failures reported through the Await continuation are logged. The active flags
                // set above are not rolled back.
                _profileRequestHandler.ChangeProfile(_currentDeviceConfigurationState.DeviceId, activeProfile.ProfileId).Await(ex => _logger.LogError(ex, "Error changing active profile"));
            }
            else if (activeProfile.ProfileType == DeviceProfileType.Hardware)
            {
                // A hardware profile without a slot cannot be addressed on the device. The change
                // is only logged, although the UI already marked it active.
                if (activeProfile.ProfileSlot.HasValue)
                {
                    _profileRequestHandler.ChangeHardwareProfile(_currentDeviceConfigurationState.DeviceId, activeProfile.ProfileSlot.Value).Await(ex => _logger.LogError(ex, "Error changing active hardware profile"));
                }
                else
                {
                    _logger.LogError("Attempted hardware profile change without set slot");
                }

            }
        }

        private void DeviceProfileRemoved(Guid? removedProfile)
        {
        }

        /// <summary>
        /// Sends the renamed profile's id and its new name for the current device.
        /// </summary>
        private void DeviceProfileRenamed(DeviceProfileUiModel renamedProfile)
        {
            _profileRequestHandler.Rename(_currentDeviceConfigurationState.DeviceId, renamedProfile.ProfileId, renamedProfile.ProfileName)
                .Await(ex => _logger.LogError("Error while renaming Profile"));
        }

        /// <summary>
        /// Rebuilds the whole bar for a configuration: state, tab model, profile control and tab
        /// list, then opens the first tab.
        /// </summary>
        private void MapDeviceConfiguration(DeviceConfigurationUiModel config)
        {
            _currentDeviceConfigurationState = config;

            // A new tab model each time discards tabs from any earlier device before tabs are
            // added below.
            NavigationTabs = new DeviceConfigurationTabNavigationControlModel()
            {
                NavigateToConfigurationViewCommand = new DelegateCommand<TabNavigationButtonModel>(NavigateToConfigView),
                BackCommand = new DelegateCommand(GoBack)
            };

            var profileChangedCommand = new DelegateCommand<DeviceProfileUiModel>(DeviceProfileChanged);
            var profileRemovedCommand = new DelegateCommand<Guid?>(DeviceProfileRemoved);
            var profileRenamedCommand = new DelegateCommand<DeviceProfileUiModel>(DeviceProfileRenamed);

            // Hardware profiles are checked first, so a device with both capabilities takes the
            // hardware path. With neither, ProfileViewControlModel is not reassigned and keeps its
            // earlier value.
            if (config.DeviceCapabilities.IsCapableOf("HardwareProfiles"))
            {
                var profiles = new List<DeviceProfileUiModel>();
                // Profiles reported by the configuration are used as they are. The defaults below
                // apply only when the list is empty.
                if (config.Profiles.Any())
                {
                    profiles = config.Profiles.ToList();
                }
                else
                {
                    // Renames the device's current profile object in place to "Profile 01", then
                    // adds four hardware entries for slots 2 to 5, giving five profiles in all.
                    config.DeviceProfile.ProfileName = "Profile 01";
                    profiles.AddRange(new List<DeviceProfileUiModel>(){
                        config.DeviceProfile,
                        new DeviceProfileUiModel(Guid.NewGuid(), "Profile 02", DeviceProfileType.Hardware,
                            59666, 2),
                            new DeviceProfileUiModel(Guid.NewGuid(), "Profile 03", DeviceProfileType.Hardware,
                            59666, 3),
                            new DeviceProfileUiModel(Guid.NewGuid(), "Profile 04", DeviceProfileType.Hardware,
                            59666, 4),
                            new DeviceProfileUiModel(Guid.NewGuid(), "Profile 05", DeviceProfileType.Hardware,
                            59666, 5),
                    });
                }
                ProfileViewControlModel = new ProfileViewControlModel(config,
                    _profileRequestHandler,
                    profileChangedCommand,
                    profileRemovedCommand,
                    profileRenamedCommand,
                    profiles, 
                    _profileViewLogger);
            }
            else if (config.DeviceCapabilities.IsCapableOf("SoftwareProfiles"))
            {
                var profiles = new List<DeviceProfileUiModel>();
                if (config.Profiles.Any())
                {
                    profiles = config.Profiles.ToList();
                }
                else
                {
                    // The current profile is included only when present. The two software entries
                    // are always added, giving one to three profiles.
                    if (config.DeviceProfile != null)
                    {
                        profiles.Add(config.DeviceProfile);
                    }

                    profiles.AddRange(new List<DeviceProfileUiModel>()
                    {
                        new DeviceProfileUiModel(Guid.NewGuid(), "Placeholder {1}", DeviceProfileType.Software,
                            59666),
                        new DeviceProfileUiModel(Guid.NewGuid(), "Placeholder {2}", DeviceProfileType.Software,
                            59666)
                    });
                }

                ProfileViewControlModel = new ProfileViewControlModel(config,
                    _profileRequestHandler,
                    profileChangedCommand,
                    profileRemovedCommand,
                    profileRenamedCommand,
                    profiles, 
                    _profileViewLogger);
            }
            
            // A null LightSettings gives false. ConfigurationMetadata itself is read without a
            // null check.
            var deviceIsCapableOfRGBLightingResult = config?.LightSettings?.ConfigurationMetadata.Configurable == true;

            // Dispatches on the runtime type of the configuration, and the order of Add calls sets
            // tab order. Example: a headset with configurable lighting gets settings, eq, keys,
            // lighting, and the settings tab opens first.
            switch (config)
            {
                case MouseConfigurationModel _:
                    NavigationTabs.Tabs.Add(new TabNavigationButtonModel("DeviceSettingsConfigurationTab", "settings"));
                    NavigationTabs.Tabs.Add(new TabNavigationButtonModel("DeviceKeysConfigurationTab", "keys"));
                    if (deviceIsCapableOfRGBLightingResult)
                    {
                        NavigationTabs.Tabs.Add(new TabNavigationButtonModel("DeviceLightingConfigurationTab", "lighting"));
                    }

                    break;
                case KeyboardConfigurationModel _:
                    NavigationTabs.Tabs.Add(new TabNavigationButtonModel("DeviceSettingsConfigurationTab", "settings"));
                    NavigationTabs.Tabs.Add(new TabNavigationButtonModel("DeviceKeysConfigurationTab", "keys"));
                    if (deviceIsCapableOfRGBLightingResult)
                    {
                        NavigationTabs.Tabs.Add(new TabNavigationButtonModel("DeviceLightingConfigurationTab", "lighting"));
                    }

                    break;
                case HeadsetConfigurationModel _:
                    NavigationTabs.Tabs.Add(new TabNavigationButtonModel("DeviceSettingsConfigurationTab", "settings"));
                    NavigationTabs.Tabs.Add(new TabNavigationButtonModel("DeviceEQConfigurationTab", "eq"));
                    NavigationTabs.Tabs.Add(new TabNavigationButtonModel("DeviceKeysConfigurationTab", "keys"));
                    if (deviceIsCapableOfRGBLightingResult)
                    {
                        NavigationTabs.Tabs.Add(new TabNavigationButtonModel("DeviceLightingConfigurationTab", "lighting"));
                    }

                    break;
                // Mousepads and microphones get only the lighting tab, so without configurable
                // lighting they get no tabs at all.
                case MousepadConfigurationModel _:
                    if (deviceIsCapableOfRGBLightingResult)
                    {
                        NavigationTabs.Tabs.Add(new TabNavigationButtonModel("DeviceLightingConfigurationTab", "lighting"));
                    }

                    break;
                case MicrophoneConfigurationModel _:
                    if (deviceIsCapableOfRGBLightingResult)
                    {
                        NavigationTabs.Tabs.Add(new TabNavigationButtonModel("DeviceLightingConfigurationTab", "lighting"));
                        
                    }
                    break;
            }

            // With no tabs, nothing is opened, and the 3D shift and render mode stay unchanged.
            if (NavigationTabs.HasTabs())
            {
                NavigateToConfigView(NavigationTabs.Tabs[0]);
            }
        }
    }
}
