/*
 * Drives the 3D device stage: it loads the active profile, caches its configured devices, hands
 * them to the 3D view controller and colours each device's LEDs from its lighting configuration.
 * Selecting a device hides the controls, shifts the 3D view and starts a fly-up animation. A
 * callback run after that animation loads the device configuration. It then either navigates to
 * the configuration page or returns to the stage with an info flag. The cached device list is the
 * state shared by the load path, the device-change handlers, the fly-up callback and focus
 * changes. Device-change subscriptions are added in OnNavigatedTo and removed in OnNavigatedFrom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Altevex.AltevexApplication;
using Altevex.AltevexApplication.DeviceConfig;
using Altevex.AltevexApplication.DeviceConfig.Lighting;
using Altevex.AltevexApplication.DeviceConfig.Models;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.AltevexApplication.Models;
using Altevex.AltevexApplication.QueryDevices;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceState;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.SharedCore.Entities.Serialization;
using Altevex.WPF.Abstractions;
using Altevex.WPF.Device.DeviceView.Factories;
using Altevex.WPF.Device.Stage.Controls;
using Altevex.WPF.Device.Stage.Events;
using Altevex.WPF.Wpf3d;
using Altevex.WPF.Wpf3d.Events;
using Altevex.WPF.Wpf3d.Led;
using Altevex.WPF.WpfApplication.UiEvents;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.Device.Stage
{
    public class StageDisplayViewModel : BindableBase, INavigationAware, IOnLoadedAware
    {
        private readonly IAltevexApplication _application;
        private readonly IMediator _mediator;
        private readonly IEventAggregator _eventAggregator;
        private readonly INavigationCoordinator _navigationCoordinator;
        private readonly IDevice3DViewController _device3DViewController;
        private readonly ILogger<StageDisplayViewModel> _logger;
        private readonly IDevice3DLedColorizerController _device3DLedColorizer;
        private readonly ILightingConfigurator _lightingConfigurator;
        private readonly IDeviceConfigurationProvider _deviceConfigurationProvider;
        /// <summary>
        /// Read once from developer-mode options; OnDeviceFocusChange shows the battery control
        /// only when this is true.
        /// </summary>
        private readonly bool _showFeaturesInDevelopment;
        /// <summary>
        /// Milliseconds OnDeviceFocusChange waits before updating device information after a
        /// carousel direction change.
        /// </summary>
        private const int InformationDelay = 500;


        public StageDisplayViewModel(IAltevexApplication application,
            IMediator mediator,
            IEventAggregator eventAggregator,
            INavigationCoordinator navigationCoordinator,
            IDevice3DViewController device3DViewController,
            ILogger<StageDisplayViewModel> logger,
            IDevice3DLedColorizerController device3DLedColorizer,
            ILightingConfigurator lightingConfigurator,
            IDeviceConfigurationProvider deviceConfigurationProvider,
            IOptions<DeveloperModeConfiguration> developerModeConfiguration)
        {
            _application = application;
            _mediator = mediator;
            _eventAggregator = eventAggregator;
            _navigationCoordinator = navigationCoordinator;
            _device3DViewController = device3DViewController;
            // The async lambdas become plain Action delegates, so executing a command starts the
            // navigation without awaiting it; each target method publishes its own errors.
            NavigateToDeviceCommand = new DelegateCommand<Guid?>(async p => { await NavigateToDeviceConfigurationView(p); });

            NavigateToProfileOperatorCommand = new DelegateCommand<Guid?>(async p => { await NavigateToProfileOperator(p); });
            _logger = logger;
            _device3DLedColorizer = device3DLedColorizer;
            _lightingConfigurator = lightingConfigurator;
            _deviceConfigurationProvider = deviceConfigurationProvider;
            _showFeaturesInDevelopment = developerModeConfiguration.Value.ShowFeaturesInDevelopment;
        }

        /// <summary>
        /// Filled only by UpdateStageViewModelState, which clears and refills this same list
        /// instance; the fly-up callback and OnDeviceFocusChange read it.
        /// </summary>
        private List<DeviceOverview> _configuredDevices = new List<DeviceOverview>();

        public DelegateCommand<Guid?> NavigateToProfileOperatorCommand { get; }

        public DelegateCommand<Guid?> NavigateToDeviceCommand { get; }

        private DeviceInformationControlModel _deviceInformation;
        public DeviceInformationControlModel DeviceInformation
        {
            get => _deviceInformation;
            set => SetProperty(ref _deviceInformation, value);
        }

        private bool _hasNoConfiguredDevices;

        public bool HasNoConfiguredDevices
        {
            get => _hasNoConfiguredDevices;
            set => SetProperty(ref _hasNoConfiguredDevices, value);
        }

        private bool _isHindingControlsOnNavigation;

        /// <summary>
        /// Set true when navigation to a device configuration starts, and set back to false by
        /// GoBackToStage and OnNavigatedTo.
        /// </summary>
        public bool IsHidingControlsOnNavigation
        {
            get => _isHindingControlsOnNavigation;
            set => SetProperty(ref _isHindingControlsOnNavigation, value);
        }

        private bool _isCarouselDirectionChange;

        /// <summary>
        /// Set by the carousel event handler and consumed and reset by OnDeviceFocusChange, which
        /// delays the information update while it is true.
        /// </summary>
        public bool IsCarouselDirectionChange
        {
            get => _isCarouselDirectionChange;
            set => SetProperty(ref _isCarouselDirectionChange, value);
        }

        private async Task NavigateToProfileOperator(Guid? themeId)
        {
            // Null and Guid.Empty are both rejected with an error notification, and no navigation
            // happens.
            if (!themeId.HasValue || themeId.Value == Guid.Empty)
            {
                await _mediator.Publish(new ErrorNotification("NavigateToProfileOperator called with null argument."));
                return;
            }

            try
            {
                // Only the Name of the fetched configuration is passed on; any failure in the
                // lookup or the navigation becomes an error notification.
                var themeModel = await _deviceConfigurationProvider.GetAimoConfiguration(themeId.Value);
                _navigationCoordinator.NavigateToProfileOperatorPage(themeModel.Name);
            }
            catch (Exception e)
            {
                await _mediator.Publish(new ErrorNotification(e.Message));
            }
        }

        private async Task NavigateToDeviceConfigurationView(Guid? deviceId)
        {

            // Same guard as NavigateToProfileOperator: a missing or empty id publishes an error
            // and leaves the stage untouched.
            if (!deviceId.HasValue || deviceId.Value == Guid.Empty)
            {
                await _mediator.Publish(new ErrorNotification("NavigateToDeviceConfigurationView called with null argument."));
                return;
            }

            // The controls are hidden before the 3D transition starts and become visible again
            // only through GoBackToStage or a later OnNavigatedTo.
            IsHidingControlsOnNavigation = true;

            _eventAggregator.GetEvent<NavigatingToDeviceConfiguration>().Publish();

            try
            {
                // The device is shifted left before the fly-up starts, and the configuration is
                // loaded only after the animation has finished.
                _device3DViewController.SetDeviceShiftLeftRight(new SetDeviceShiftLeftRightEventArgs
                {
                    ShiftPosition = DeviceShiftPositionState.Left
                });

                // Runs when the controller invokes it after the animation, by which time the
                // surrounding try has completed, so the outer catch does not cover this work; only
                // the GetDeviceConfiguration call has its own handlers.
                async void FlyingUpAnimationFinishedCallBack()
                {
                    DeviceConfiguration configuration;

                    try
                    {
                        configuration = await _application.GetDeviceConfiguration(deviceId.Value);
                    }
                    catch (KeyNotFoundException)
                    {
                        GoBackToStage("Device is no longer connected");

                        return;
                    }
                    catch (Exception)
                    {
                        GoBackToStage("Please make sure that your device is connected");

                        return;
                    }

                    // Stops continuous colouring on every cached device except the selected one.
                    // For example, with A, B and C cached and B selected, A and C stop. This runs
                    // before the connection check, so it also happens when the code then returns
                    // to the stage.
                    _configuredDevices.ForEach(device =>
                    {

                        if (device.Id != deviceId.Value)
                        {
                            _device3DLedColorizer.StopContinuousColoring(device.Id);
                        }
                    });

                    // A device that is not connected returns to the stage with a message that
                    // includes its full name.
                    if (configuration.ConnectionStatus != ConnectionStatus.Connected)
                    {
                        GoBackToStage($"Please make sure that your {configuration.Name.FullName} is connected to the Dongle");

                        return;
                    }

                    // This path publishes an error and restores the stage through GoBackToStage,
                    // which shows the controls again.
                    if (configuration.DeviceProfile.DeviceFamilySettings == null)
                    {
                        await _mediator.Publish(new ErrorNotification($"Device family configuration for PID {configuration.ProductId} was null."));

                        GoBackToStage("Please make sure that your device is connected");

                        return;
                    }

                    // The configuration is mapped to the page model before navigating with the
                    // same device id; the app notification follows the navigation.
                    var configurationModel = ConfigViewModelFactory.MapToConfigurationModel(configuration);

                    _navigationCoordinator.NavigateToDeviceConfiguration(deviceId.Value, configurationModel);

                    await _mediator.Publish(new AppNotification { Message = "Navigated to device configuration." });
                }

                // The callback is handed to the controller through the event args, and nothing in
                // this method calls it directly.
                _device3DViewController.ShowDeviceConfigurationView(new ShowDeviceConfigurationEventArgs
                {
                    FlyingUpAnimationFinishedCallBack = FlyingUpAnimationFinishedCallBack
                });

            }
            catch (Exception e)
            {
                await _mediator.Publish(new ErrorNotification(e.Message));
            }
        }

        /// <summary>
        /// Publishes a "Device not Connected" info flag and restores the stage with the same
        /// command and focus handler used on load. It then shows the controls again.
        /// </summary>
        private void GoBackToStage(string errorMessage)
        {
            _eventAggregator.GetEvent<ShowInfoFlagEvent>().Publish(new InfoFlagDetails(true, "Device not Connected", errorMessage));

            _device3DViewController.ShowStageView(new ShowStageEventArgs
            {
                DeviceSelectedCommand = NavigateToDeviceCommand,
                DeviceFocusChange = OnDeviceFocusChange
            });

            IsHidingControlsOnNavigation = false;
        }

        private AimoSceneOverviewControlViewModel _aimoScene;
        public AimoSceneOverviewControlViewModel AimoScene
        {
            get => _aimoScene;
            set => SetProperty(ref _aimoScene, value);
        }

        private async Task NavigateToStageWithUpdatedDevices()
        {

            // A failure while loading the profile becomes an error notification; a null profile is
            // only logged, and in both cases nothing is shown.
            AltevexProfile currentConfiguration;

            try
            {
                currentConfiguration = await _application.GetActiveProfile();
            }
            catch (Exception exception)
            {
                await _mediator.Publish(new ErrorNotification("Error loading connected devices", exception));

                return;
            }
            if (currentConfiguration == null)
            {
                _logger.LogError("UpdateStageDevices: Current configuration is null");
                return;
            }



            // The view-model state and device cache are updated before the 3D view is touched, so
            // focus callbacks from the stage can find the devices.
            var devices = UpdateStageViewModelState(currentConfiguration);

            _logger.LogInformation("Navigating to stage with these devices: " + string.Join(", ", devices.Select(x => x.DeviceName.FullName)));
            try
            {
                // Order is stage view, then the device list, then LED colours; any exception from
                // these three is logged but not published to the user.
                _device3DViewController.ShowStageView(new ShowStageEventArgs
                {
                    DeviceSelectedCommand = NavigateToDeviceCommand,
                    DeviceFocusChange = OnDeviceFocusChange
                });




                _device3DViewController.UpdateConnectedDevices(new UpdateConnectedDevicesEventArgs
                {
                    ConnectedDevices = devices
                });

                await SetLedColors(devices);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error on ShowStageView");

            }
        }

        /// <summary>
        /// Each device is handled in turn, awaiting its lighting configuration. A null result skips
        /// the device. An Aimo light mode gets static Aimo colours, custom light settings supply
        /// their LED colours, and anything else falls back to static colours.
        /// </summary>
        private async Task SetLedColors(IList<DeviceOverview> devices)
        {
            foreach (var device in devices)
            {
                var result = await _lightingConfigurator.GetConfiguration(device.Id);
                if(result is null)
                {
                    continue;
                }

                var isAimoActive = result?.Configuration?.ConfiguredLightMode is LightConfigMode.Aimo;
                if (isAimoActive)
                {
                    _device3DLedColorizer.SetStaticAimoColors(device.Id);
                }
                else if (result?.Configuration?.CustomLightSettings is not null)
                {
                    _device3DLedColorizer.SetColors(device.Id, result?.Configuration?.CustomLightSettings.LedColors);
                }
                else
                {
                    _device3DLedColorizer.SetStaticColors(device.Id);
                }
            }
        }

        /// <summary>
        /// Handler for the ConnectedDevicesChanged event: it uses the profile from the payload
        /// instead of fetching one, and it does not set LED colours.
        /// </summary>
        private void UpdateConnectedDevices(AltevexProfile altevexProfile)
        {
            var devices = UpdateStageViewModelState(altevexProfile);
            _device3DViewController.UpdateConnectedDevices(new UpdateConnectedDevicesEventArgs
            {
                ConnectedDevices = devices
            });
        }

        /// <summary>
        /// Handler for ConnectedDeviceAddedUiEvent; it ignores the device argument and reloads the
        /// whole active profile.
        /// </summary>
        private async void OnConnectedDeviceAdded(DeviceOverview device)
        {
            await ConnectedDevicesChanged();
        }

        /// <summary>
        /// Fetches the active profile, refreshes state, updates the 3D devices and sets LED
        /// colours. A null profile fails inside UpdateStageViewModelState, and any failure is
        /// reported as an error notification.
        /// </summary>
        private async Task ConnectedDevicesChanged()
        {

            try
            {
                var currentConfiguration = await _application.GetActiveProfile();
                var devices = UpdateStageViewModelState(currentConfiguration);

                _device3DViewController.UpdateConnectedDevices(new UpdateConnectedDevicesEventArgs
                {
                    ConnectedDevices = devices
                });

                await SetLedColors(devices);
            }
            catch (Exception exception)
            {
                await _mediator.Publish(new ErrorNotification("Error loading connected devices", exception));

            }
        }

        /// <summary>
        /// Sets HasNoConfiguredDevices and replaces the device cache. AimoScene is replaced only
        /// when the profile has at least one scene, using the first, so with none the previous
        /// scene stays. The profile's own list is returned, not the cache.
        /// </summary>
        private List<DeviceOverview> UpdateStageViewModelState(AltevexProfile currentConfiguration)
        {
            HasNoConfiguredDevices = !currentConfiguration.ConfiguredDevices.Any();

            _logger.LogInformation("update stage with devices " + string.Join(", ", currentConfiguration.ConfiguredDevices.Select(x=>x.DeviceName.FullName)));
            if (currentConfiguration.AvailableAimoScenes.Count > 0)
            {
                var scene = currentConfiguration.AvailableAimoScenes[0];
                AimoScene = new AimoSceneOverviewControlViewModel
                {
                    ThemeId = scene.Id,
                    AimoSceneImageUri = scene.ImageUri.OriginalString
                };


            }
            var devices = currentConfiguration.ConfiguredDevices;

            _configuredDevices.Clear();
            _configuredDevices.AddRange(devices);
            return devices;
        }


        public async Task OnViewLoaded()
        {
           await NavigateToStageWithUpdatedDevices();
        }

        /// <summary>
        /// When a carousel direction change was flagged, the update waits InformationDelay
        /// milliseconds, resuming on the captured context. The flag is reset either way.
        /// </summary>
        private async void OnDeviceFocusChange(Guid? id)
        {

            if (IsCarouselDirectionChange)
            {
                await Task.Delay(InformationDelay).ConfigureAwait(true);
            }

            IsCarouselDirectionChange = false;

            // A null id clears the display with empty name parts.
            if (!id.HasValue)
            {
                DeviceInformation = new DeviceInformationControlModel { DeviceName = new DeviceName("", "") };
                return;
            }

            // An id not in the cache leaves DeviceInformation unchanged.
            var device = _configuredDevices.Find(d => d.Id == id);
            if (device is not null)
            {
                // A battery control is created only when the battery state is not Hidden and the
                // development flag is set; otherwise BatteryControl is null.
                DeviceInformation = new DeviceInformationControlModel
                {
                    DeviceName = device.DeviceName,
                    DeviceNameStagePosition = device.DeviceNameStagePosition,
                    BatteryControl = device.BatteryStatus.State != BatteryState.Hidden && _showFeaturesInDevelopment ? new BatteryControlModel() { BatteryStatus = device.BatteryStatus } : null,

                };
            }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            IsHidingControlsOnNavigation = false;
            _eventAggregator.GetEvent<ToStageNavigated>().Publish();

            // The two device-change handlers run on the UI thread because they update bound
            // properties and the 3D view.
            _eventAggregator.GetEvent<ConnectedDevicesChanged>().Subscribe(UpdateConnectedDevices, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ConnectedDeviceAddedUiEvent>().Subscribe(OnConnectedDeviceAdded, ThreadOption.UIThread);
            // No thread option is given here, so Prism's default publisher-thread delivery
            // applies.
            _eventAggregator.GetEvent<CarouselDirectionChangeEvent>().Subscribe(CarouselDirectionChange);

            // The returned task is not awaited.
            _mediator.Publish(new PageVisitNotification("StageDisplay"));
        }

        private void CarouselDirectionChange(CarouselDirectionChangeEventArgs obj)
        {
            IsCarouselDirectionChange = true;
        }

        /// <summary>
        /// Always true, so Prism reuses this instance for every navigation to this view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Removes the two device-change subscriptions added in OnNavigatedTo, matching them by
            // the same method delegates.
            _eventAggregator.GetEvent<ConnectedDevicesChanged>().Unsubscribe(UpdateConnectedDevices);
            _eventAggregator.GetEvent<ConnectedDeviceAddedUiEvent>().Unsubscribe(OnConnectedDeviceAdded);
        }
    }

    namespace Events
    {
        /// <summary>
        /// Published on every OnNavigatedTo of the stage view model.
        /// </summary>
        public class ToStageNavigated : PubSubEvent { }
    }
}
