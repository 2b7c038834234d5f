/*
 * Runs the key-assignment tab for one device. On navigation it takes a DeviceConfigurationUiModel
 * and builds three things from it: the palette of assignable functions and macros, the assignment
 * container holding the 3D view, layer switch and optional keyboard, and one connector line per
 * button showing its current function. A drag from the palette tints the 3D buttons. A drop asks
 * IDevice3DViewController which button lies under the mouse, then stores the choice through
 * IKeyAssignmentConfigurator and redraws that button's line. UpdateDeviceKeys reloads stored
 * assignments for the current layer and rotation, and RecalculateDevicePixelCoordinates projects
 * every line onto the screen. Most handlers dereference DeviceKeyAssignmentContainerControlModel,
 * so MapConfigurationToProps has to run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using DryIoc;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Altevex.Controls.Models.Enums;
using Altevex.Controls.Models.TabNav;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.SimplePresets;
using Altevex.AltevexApplication.DeviceConfig.Models;
using Altevex.AltevexApplication.DeviceMetadata.Models.Keyboard;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.WPF.Abstractions;
using Altevex.WPF.Device.DeviceView.Models;
using Altevex.WPF.Device.DeviceView.Tabs.GeneralControls;
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls;
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros;
using Altevex.WPF.Wpf3d;
using Altevex.WPF.Wpf3d.Events;
using Altevex.WPF.Wpf3d.RenderDevice;
using Altevex.WPF.WpfApplication;
using Altevex.WPF.WpfApplication.UiEvents;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration
{
    /// <summary>
    /// Prism view model that receives its device configuration through navigation parameters. It
    /// reacts to profile changes and macro list updates through the event aggregator, and to 3D
    /// animation events from the device view controller.
    /// </summary>
    public class DeviceKeysConfigurationTabViewModel : BindableBase, IJournalAware, INavigationAware
    {
        private readonly IDevice3DViewController _device3DViewController;
        private readonly IKeyAssignmentConfigurator _keyAssignmentConfigurator;
        private readonly INavigationCoordinator _navigationCoordinator;
        private readonly IEventAggregator _eventAggregator;
        private readonly IMacroStorageProvider _macroStorageProvider;
        private readonly IMediator _mediator;
        private readonly ILogger<DeviceKeysConfigurationTabViewModel> _logger;

        /// <summary>
        /// Configuration last received through navigation or a profile change.
        /// DrawSingleConnectorLineModelForAssignment reads the untouched pixel coordinates of each
        /// button from its DeviceKeys rather than from the live DeviceKeys list.
        /// </summary>
        private DeviceConfigurationUiModel _config;

        public DeviceKeysConfigurationTabViewModel(
            IKeyAssignmentConfigurator keyAssignmentConfigurator,
            IDevice3DViewController device3DViewController,
            INavigationCoordinator navigationCoordinator,
            IMediator mediator,
            IOptions<DeveloperModeConfiguration> developerModeConfiguration,
            ILogger<DeviceKeysConfigurationTabViewModel> logger,
            IEventAggregator eventAggregator,
            IMacroStorageProvider macroStorageProvider
        )
        {
            _keyAssignmentConfigurator = keyAssignmentConfigurator;
            _device3DViewController = device3DViewController;
            _navigationCoordinator = navigationCoordinator;
            _mediator = mediator;
            _logger = logger;
            _eventAggregator = eventAggregator;
            _macroStorageProvider = macroStorageProvider;

            // Read once at construction, so a change to the developer-mode option takes effect
            // only on a new instance of this view model.
            ShowFeaturesInDevelopment = developerModeConfiguration.Value.ShowFeaturesInDevelopment;

            // Subscribed here rather than in OnNavigatedTo, and delivered on the UI thread because
            // the handler sets bound properties. OnNavigatedFrom removes this subscription, and
            // OnNavigatedTo does not add it again.
            _eventAggregator.GetEvent<Device3DShiftAnimationFinishedEvent>().Subscribe(
                OnDevice3DShiftAnimationFinished,
                ThreadOption.UIThread
            );
        }

        /// <summary>
        /// The info elements are positioned from the 3D view's projection. Recalculating before
        /// making them visible keeps them from appearing at positions that were valid before the
        /// device shifted.
        /// </summary>
        private void OnDevice3DShiftAnimationFinished()
        {
            RecalculateDevicePixelCoordinates();
            DeviceKeyAssignmentContainerControlModel.InfoModelsVisible = true;
        }

        /// <summary>
        /// Returning false keeps this tab out of the Prism navigation journal, so back navigation
        /// skips over it.
        /// </summary>
        public bool PersistInHistory() => false;

        private Guid _deviceId;
        public Guid DeviceId
        {
            get => _deviceId;
            set => SetProperty(ref _deviceId, value);
        }

        private string _deviceName;
        public string DeviceName
        {
            get => _deviceName;
            set => SetProperty(ref _deviceName, value);
        }

        private DeviceImages _deviceImages;
        public DeviceImages DeviceImages
        {
            get => _deviceImages;
            set => SetProperty(ref _deviceImages, value);
        }

        private KeysContainerControlModel _keysContainerControlModel;
        public KeysContainerControlModel KeysContainerControlModel
        {
            get => _keysContainerControlModel;
            set => SetProperty(ref _keysContainerControlModel, value);
        }

        private List<MacroFlyoutControlModel> _macros;
        public List<MacroFlyoutControlModel> Macros
        {
            get => _macros;
            set => SetProperty(ref _macros, value);
        }

        private List<DeviceKeyModel> _deviceKeys;
        public List<DeviceKeyModel> DeviceKeys
        {
            get => _deviceKeys;
            set => SetProperty(ref _deviceKeys, value);
        }

        private List<TabNavItemModel> _tabNavItems;
        public List<TabNavItemModel> TabNavItems
        {
            get => _tabNavItems;
            set => SetProperty(ref _tabNavItems, value);
        }

        private bool _isKeyboardConfiguration;
        public bool IsKeyboardConfiguration
        {
            get => _isKeyboardConfiguration;
            set => SetProperty(ref _isKeyboardConfiguration, value);
        }

        private bool _isKeyLayersVisible;
        public bool IsKeyLayersVisible
        {
            get => _isKeyLayersVisible;
            set => SetProperty(ref _isKeyLayersVisible, value);
        }

        private bool _showFeaturesInDevelopment;
        public bool ShowFeaturesInDevelopment
        {
            get => _showFeaturesInDevelopment;
            set => SetProperty(ref _showFeaturesInDevelopment, value);
        }

        /// <summary>
        /// Layer whose assignments are shown and edited. MapConfigurationToProps sets it per device
        /// type, and the tab nav items and the keyboard layer switch change it. It is kept across
        /// profile changes so the refresh stays on the same layer.
        /// </summary>
        private ButtonLayers CurrentLayer { get; set; }
        /// <summary>
        /// Rotation of the 3D model chosen through the display-data command. Key models and
        /// original connector points are matched to it by its string form through LayerIdentifier.
        /// </summary>
        private RotationState CurrentRotationState { get; set; }

        private DeviceKeyAssignmentContainerControlModel _deviceKeyAssignmentContainerControlModel;
        public DeviceKeyAssignmentContainerControlModel DeviceKeyAssignmentContainerControlModel
        {
            get => _deviceKeyAssignmentContainerControlModel;
            set => SetProperty(ref _deviceKeyAssignmentContainerControlModel, value);
        }

        /// <summary>
        /// Returns the 3D view to its "Main" identifier and drops all three event subscriptions, so
        /// a hidden tab no longer reacts to profile, macro or animation events.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            _device3DViewController.SetDeviceView(new SetDeviceViewEventArgs { Identifier = "Main" });
            _eventAggregator.GetEvent<ProfileChangedUiEvent>().Unsubscribe(OnProfileChanged);
            _eventAggregator.GetEvent<MacroListUpdatedEvent>().Unsubscribe(UpdateMacroList);
            _eventAggregator.GetEvent<Device3DShiftAnimationFinishedEvent>().Unsubscribe(OnDevice3DShiftAnimationFinished);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Subscriptions are made on every navigation and removed in OnNavigatedFrom, so a tab
            // that is navigated to repeatedly holds one handler per event at a time.
            _eventAggregator.GetEvent<ProfileChangedUiEvent>().Subscribe(OnProfileChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<MacroListUpdatedEvent>().Subscribe(UpdateMacroList, ThreadOption.UIThread);

            _mediator.Publish(new PageVisitNotification("DeviceKeysConfigurationTab", "DeviceConfigurationPage"));

            // Without the "DeviceTabConfigurationParameter" entry nothing is mapped.
            // DeviceKeyAssignmentContainerControlModel then stays null, and later handlers that
            // dereference it would fail.
            if (navigationContext.Parameters.TryGetValue("DeviceTabConfigurationParameter", out DeviceConfigurationUiModel parameter))
            {
                _config = parameter;
                MapConfigurationToProps(parameter);
            }
        }

        private void OnProfileChanged(ProfileChangedUiEventParameters parameters)
        {
            // Profile change events are broadcast for every device, so events for other devices
            // are ignored. The refresh then passes update = true, which keeps the existing palette
            // and container and only redraws assignments.
            if (parameters.DeviceConfigurationModel.DeviceId != DeviceId)
            {
                return;
            }

            _config = parameters.DeviceConfigurationModel;
            MapConfigurationToProps(parameters.DeviceConfigurationModel, true);
        }

        /// <summary>
        /// Command handler for switching the device rotation. The 3D view is switched first, then
        /// connector lines and key displays are rebuilt for the new rotation on the current layer.
        /// </summary>
        private void OnDisplayDataChanged(RotationState? identifier)
        {
            try
            {
                _device3DViewController.SetDeviceView(new SetDeviceViewEventArgs {Identifier = identifier?.ToString()});

                // A null identifier reaches SetDeviceView as a null string first. The cast then
                // throws InvalidOperationException, which the catch below logs, so
                // CurrentRotationState and the displayed keys stay as they were.
                CurrentRotationState = (RotationState) identifier;
                UpdateDeviceKeys(CurrentRotationState, CurrentLayer);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Device RotationState cannot be null");
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false tells Prism region navigation not to reuse this instance for a new
            // navigation request.
            return false;
        }

        /// <summary>
        /// Copies a configuration into the bound properties. With update set it stops after the
        /// header fields and flags and just redraws assignments. Otherwise it rebuilds, in order:
        /// the tab items, the grouped palette, the key list, the starting layer and the assignment
        /// container, and only then draws assignments. That order matters because UpdateDeviceKeys
        /// reads both DeviceKeys and the container.
        /// </summary>
        private void MapConfigurationToProps(DeviceConfigurationUiModel configuration, bool update = false)
        {
            DeviceName = configuration.Name.FullName;
            DeviceImages = configuration.DeviceImages;
            DeviceId = configuration.DeviceId;

            IsKeyboardConfiguration = configuration is KeyboardConfigurationModel;
            // The layer tabs are shown only for configurations that are neither headsets nor
            // keyboards; keyboards get their own layer switch instead.
            IsKeyLayersVisible = !(configuration is HeadsetConfigurationModel) && !IsKeyboardConfiguration;

            if (update)
            {
                UpdateDeviceKeys(CurrentRotationState, CurrentLayer);
                return;
            }

            // Index 0 of this list stands for the primary layer and index 1 for easy shift;
            // KeyLayerTabNavItemChanged relies on that order.
            TabNavItems = new List<TabNavItemModel>
            {
                new TabNavItemModel {Label = "PRIMARY", IsChecked = true},
                new TabNavItemModel {Label = "EASY SHIFT"}
            };

            var availableKeyAssignments = _keyAssignmentConfigurator.GetAvailableKeyAssignmentsForDevice(DeviceId);
            // Palette entries are grouped by GroupName in order of first appearance. For example,
            // assignments in groups [Mouse, Mouse, Media] give two top-level entries: Mouse with
            // two children and Media with one.
            var topLevelElements = availableKeyAssignments.Select(x => x.GroupName).Distinct().ToList();
            var assignableKeysTopLevel = new List<AssignableKeyModel>();

            foreach (var topLevelElement in topLevelElements)
            {
                var keysWithSameTitle = availableKeyAssignments.Where(x => x.GroupName == topLevelElement);
                List<AssignableKeyModel> children = null;
                // Every group name is taken from availableKeyAssignments itself, so each group has
                // at least one entry here and its children list is filled.
                if (keysWithSameTitle.Count() >= 1)
                {
                    children = new List<AssignableKeyModel>();
                    foreach (var function in keysWithSameTitle)
                    {
                        children.Add(
                            new AssignableKeyModel
                            {
                                Title = function.FunctionName,
                                KeyAssignment = function,
                                Icon = function.IconCode
                            }
                        );
                    }
                }

                // Top-level entries with children carry no assignment of their own. A group is
                // expanded at start only when it is the sole group, so a single-group palette
                // shows its functions at once.
                assignableKeysTopLevel.Add(
                    new AssignableKeyModel
                    {
                        Title = topLevelElement,
                        Children = children,
                        KeyAssignment = children == null ? keysWithSameTitle.First() : null,
                        IsExpanded = topLevelElements.Count() == 1
                    }
                );
            }

            InitKeysContainerControlModel(configuration, assignableKeysTopLevel).Await();

            // DeviceKeys refers to the configuration's own list, while the connector lines read
            // original coordinates from _config. So a drag and drop changes what DeviceKeys shows
            // but leaves the original points alone.
            DeviceKeys = configuration.DeviceKeys;

            // Init KeyLayerSwitchModel if needed
            bool primaryLayerAssignable = false;
            // Keyboards start on the primary layer only if that layer is assignable, otherwise on
            // the keyboard easy-shift layer. Mice always start on primary. Any other device type
            // keeps whatever CurrentLayer held before.
            if (configuration is KeyboardConfigurationModel keyboardConfigurationModel)
            {
                primaryLayerAssignable = keyboardConfigurationModel.KeyboardInformation.PrimaryLayerAssignable;
                CurrentLayer = primaryLayerAssignable ? ButtonLayers.Primary : ButtonLayers.KeyboardEasyShift;
            }
            else if (configuration is MouseConfigurationModel)
            {
                CurrentLayer = ButtonLayers.Primary;
            }

            // Counts the display data entries. For example, three rotations of the device image
            // give true, and the container gets the command that switches between them.
            var hasMultipleDisplayData = configuration.DeviceImages.DisplayData.Count() > 1;
            var changeDisplayDataCommand = new DelegateCommand<RotationState?>(OnDisplayDataChanged);
            var deviceKeyAssignmentContainerControlModel = new DeviceKeyAssignmentContainerControlModel(hasMultipleDisplayData, changeDisplayDataCommand, configuration.DeviceImages.DisplayData)
            {
                ConnectorLinesContainerModel = new ConnectorLinesContainerModel
                {
                    ConnectorLineInfoElementModels = new(),
                    DropOnInfoElementCommand = new DelegateCommand<ConnectorLineInfoElementDropModel>(
                        async droppedItem => await OnKeyAssignmentDroppedOnConnectorLine(droppedItem)
                    )
                },
                KeyLayerSwitchModel = new KeyLayerSwitchContainerControlModel
                {
                    IsVisible = configuration is KeyboardConfigurationModel,
                    KeyLayerMode = CurrentLayer,
                    KeyLayerModeChangeCommand = new DelegateCommand<ButtonLayers?>(OnKeyboardKeyLayerModeChanged),
                    PrimaryLayerAssignable = primaryLayerAssignable,
                }
            };

            var keyboardModel = configuration as KeyboardConfigurationModel;
            // Non-keyboard configurations, and keyboards without a layout, get the shared
            // Invisible model, so the keyboard handlers always find a KeyboardModel in the
            // container.
            deviceKeyAssignmentContainerControlModel.KeyboardModel =
                keyboardModel?.KeyboardInformation?.KeyboardLayout == null ? KeyboardControlModel.Invisible : CreateKeyboardControlModel(keyboardModel);
            // The container is published before UpdateDeviceKeys runs, because that method clears
            // and fills the connector line collection through this property.
            DeviceKeyAssignmentContainerControlModel = deviceKeyAssignmentContainerControlModel;
            UpdateDeviceKeys(CurrentRotationState, CurrentLayer);
        }

        /// <summary>
        /// Builds the palette model, loading the macro list before the object is created. It is
        /// assigned to the bound property only once complete, and HasMacrosCapability comes from
        /// the device's "Macros" capability.
        /// </summary>
        private async Task InitKeysContainerControlModel(DeviceConfigurationUiModel configuration, List<AssignableKeyModel> assignableKeysTopLevel)
        {
            var keysContainerControlModel = new KeysContainerControlModel
            {
                DeviceInformation = new DeviceInformationControlModel(configuration.Name),
                AssignableKeys = assignableKeysTopLevel,
                StartedDraggingItem = new DelegateCommand<AssignableKeyModel>(OnStartedDraggingItem),
                DroppedDraggedItem = new DelegateCommand<AssignableKeyModel>(OnDroppedDraggedItem),
                CanceledDraggingItem = new DelegateCommand(OnCanceledDraggingItem),
                NewMacroCommand = new DelegateCommand(OpenMacroEditor),
                ManageMacrosCommand = new DelegateCommand(OpenMyMacros),
                MacroList = await GetAllMacros(),
            };

            keysContainerControlModel.HasMacrosCapability = configuration.DeviceCapabilities.IsCapableOf("Macros");

            KeysContainerControlModel = keysContainerControlModel;
        }

        /// <summary>
        /// Finds the checked tab. For example, with EASY SHIFT checked FindIndex returns 1 and the
        /// layer becomes EasyShift. With PRIMARY checked, or nothing checked (-1), it falls back to
        /// Primary. It then redraws.
        /// </summary>
        public void KeyLayerTabNavItemChanged()
        {
            if (TabNavItems.FindIndex((TabNavItemModel item) => item.IsChecked) == 1)
            {
                CurrentLayer = ButtonLayers.EasyShift;
            }
            else
            {
                CurrentLayer = ButtonLayers.Primary;
            }

            UpdateDeviceKeys(CurrentRotationState, CurrentLayer);
        }

        /// <summary>
        /// async void, so callers continue as soon as the first await yields and never observe its
        /// exceptions; both catch blocks log here instead. The lines are hidden and cleared first,
        /// so stale lines from another layer or rotation never show. The finally block always shows
        /// them again, even after a failure.
        /// </summary>
        private async void UpdateDeviceKeys(RotationState identifier = RotationState.Default, ButtonLayers layer = ButtonLayers.Primary)
        {
            DeviceKeyAssignmentContainerControlModel.ConnectorLinesContainerModel.IsVisible = false;
            DeviceKeyAssignmentContainerControlModel.ConnectorLinesContainerModel.ConnectorLineInfoElementModels.Clear();
            try
            {
                var keyAssignments = (await _keyAssignmentConfigurator.GetDeviceAssignments(DeviceId)).Where(x => x.Layer == layer);

                // Only stored assignments for the requested layer are drawn. A button without a
                // stored assignment gets no line. A key model is updated only when one matches
                // both the button id and the rotation's string form.
                foreach (var assignment in keyAssignments)
                {
                    // First set up connector line for key
                    await DrawSingleConnectorLineModelForAssignment(assignment.ButtonId, assignment.Assignment, identifier);

                    // Next update the displayed assignments on the 3D model
                    var deviceKeyModel = DeviceKeys.SingleOrDefault(x => x.Id == assignment.ButtonId && x.LayerIdentifier == identifier.ToString());
                    if (deviceKeyModel != null)
                    {
                        UpdateKeyAssignmentDisplay(deviceKeyModel, assignment.Assignment);
                    }
                }
            }
            catch (NotSupportedException e)
            {
                _logger.LogError(e, "Failed to readout Device assignments");
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error while getting keyassignments");
            }
            finally
            {
                // This re-calculates all positions of the LineInfoElements on the screen, although only one should had to be recalculated. It was
                // the most efficient way to keep the logic at one place, and not calculate just a single item in specialized methods, or having
                // the caller deal with it.
                await RecalculateDevicePixelCoordinates();
                DeviceKeyAssignmentContainerControlModel.ConnectorLinesContainerModel.IsVisible = true;
            }
        }

        private KeyboardControlModel CreateKeyboardControlModel(KeyboardConfigurationModel keyboardConfig)
        {
            // Each key's width and height fall back to the layout's default key size when the key
            // defines none. Every key gets display data for every layer in the configuration's
            // LayerAssignments.
            var model = new KeyboardControlModel(_device3DViewController)
            {
                IsVisible = true,
                KeyClickedCommand = new DelegateCommand<KeyboardKeyButtonModel>(OnKeyboardKeyClicked),
                KeyAssignedCommand = new DelegateCommand<Tuple<int, IKeyAssignment>>(assignment => SetKeyboardKeyAssignment(assignment.Item1, assignment.Item2)),
                BaseImage = keyboardConfig.DeviceImages.KeyAssignmentBackground("Main"),
                WireframeImage = keyboardConfig.DeviceImages.Wireframe("Main"),
                Width = keyboardConfig.KeyboardInformation.KeyboardLayout.Width,
                Height = keyboardConfig.KeyboardInformation.KeyboardLayout.Height,
                Keys = keyboardConfig.KeyboardInformation.KeyboardLayout.Keys.Select(key => new KeyboardKeyButtonModel
                {
                    Id = key.Id,
                    Width = key.Width ?? keyboardConfig.KeyboardInformation.KeyboardLayout.DefaultKeyInformation.Width,
                    Height = key.Height ?? keyboardConfig.KeyboardInformation.KeyboardLayout.DefaultKeyInformation.Height,
                    PositionX = key.PositionX,
                    PositionY = key.PositionY,
                    KeyType = key.Type,
                    Layers = GetLayerDisplayDataForKey(key, keyboardConfig.LayerAssignments),
                    GameModeRemapOnly = !key.GameModeComplexAssignmentsAllowed,
                    OnMouseEnter = KeyboardKeyOnMouseEnter,
                    OnMouseLeave = KeyboardKeyOnMouseLeave,
                }).ToList(),
            };

            return model;
        }

        /// <summary>
        /// Builds one display entry per configured layer for a key. A layer missing from the key's
        /// AllLayers shows KeyNotAvailable. A stored assignment shows as stored, and a missing or
        /// null stored value shows KeyNotAssigned. For example, a key with AllLayers {Primary}
        /// under layers {Primary, EasyShift} gets KeyNotAvailable for EasyShift.
        /// </summary>
        private static Dictionary<ButtonLayers, KeyboardKeyLayerModel> GetLayerDisplayDataForKey(KeyboardKey keyboardKey, Dictionary<ButtonLayers, AssignmentLayer> assignmentLayers)
        {
            var layerData = new Dictionary<ButtonLayers, KeyboardKeyLayerModel>();
            foreach (var layer in assignmentLayers)
            {
                if (!keyboardKey.AllLayers.Contains(layer.Key))
                {
                    var kb = new KeyboardKeyLayerModel(keyboardKey, layer.Key, SpecialAssignments.KeyNotAvailable);
                    layerData.Add(layer.Key, kb);
                }
                else if (layer.Value.KeyAssignments.TryGetValue(keyboardKey.Id, out var keyAssignment))
                {
                    layerData.Add(layer.Key, new KeyboardKeyLayerModel(keyboardKey, layer.Key, keyAssignment ?? SpecialAssignments.KeyNotAssigned));
                }
                else
                {
                    var kb = new KeyboardKeyLayerModel(keyboardKey, layer.Key, SpecialAssignments.KeyNotAssigned);
                    layerData.Add(layer.Key, kb);
                }
            }

            return layerData;
        }

        /// <summary>
        /// Drop target of the connector line info elements. Anything other than a drop model
        /// carrying an AssignableKeyModel is ignored, and the info element's Id is used as the
        /// button id for the assignment.
        /// </summary>
        private async Task OnKeyAssignmentDroppedOnConnectorLine(object droppedItem)
        {
            if (droppedItem is not ConnectorLineInfoElementDropModel dropModel)
            {
                return;
            }

            if (dropModel?.Data is not AssignableKeyModel assignable)
            {
                return;
            }

            try
            {
                await AssignKeyAndUpdateDeviceState(dropModel.InfoElement.Id, assignable);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error assigning function");
            }
        }

        private void OpenMacroEditor()
        {
            _navigationCoordinator.NavigateToMacroEditorPage("MacroEditor");
        }

        private void OpenMyMacros()
        {
            _navigationCoordinator.NavigateToMacroEditorPage("MyMacros");
        }

        /// <summary>
        /// Reference visual for projecting device pixels onto the screen. Until it is set,
        /// RecalculateDevicePixelCoordinates completes with false and the lines keep their previous
        /// points.
        /// </summary>
        private Visual _containerVisual;
        public Visual ContainerVisual
        {
            get => _containerVisual;
            set => SetProperty(ref _containerVisual, value);
        }

        /// <summary>
        /// Calculates the current screen position of the LineInfoElements from their pixel position on the device image.
        /// As the current rotation of the device can be changed, the connector lines must be updated with
        /// the new information.
        /// </summary>
        /// <returns>True, if update is sucessfull, false otherwise</returns>
        public Task<bool> RecalculateDevicePixelCoordinates()
        {
            var completionSource = new TaskCompletionSource<bool>();
            try
            {
                // With no container visual or no info elements there is nothing to project, so
                // the task completes at once with false instead of waiting on callbacks that would
                // never come.
                if (ContainerVisual == null || DeviceKeyAssignmentContainerControlModel?.ConnectorLinesContainerModel?.ConnectorLineInfoElementModels == null
                    || !DeviceKeyAssignmentContainerControlModel.ConnectorLinesContainerModel.ConnectorLineInfoElementModels.Any())
                {
                    completionSource.TrySetResult(false);
                    return completionSource.Task;
                }

                // One projection request is made per info element, each with its own callback that
                // rewrites that element's line points.
                foreach (var model in DeviceKeyAssignmentContainerControlModel.ConnectorLinesContainerModel.ConnectorLineInfoElementModels)
                {
                    _device3DViewController.GetSelectedDevicePixelCoordsToScreenPositions(
                        new SelectedDevicePixelCoordsToScreenPositionsEventArgs
                        {
                            DevicePixelCoordinates = model.Points,
                            RecalculatedPositionsCallBack = (result) =>
                            {
                                model.LinePointCollection = ConnectorLineInfoElementModel.PointCollectionFromList(result);
                                // The task completes with the first callback to arrive. Later
                                // callbacks still update their own element, but TrySetResult no
                                // longer changes the result, so awaiting callers do not wait for
                                // every line.
                                completionSource.TrySetResult(true);
                            },
                            Visual = ContainerVisual,
                            PositionState = DeviceShiftPositionState.Left,
                        }
                    );
                }
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException from the loop, for example if the collection
                // changes while it is enumerated, completes the task with false instead of
                // propagating.
                completionSource.TrySetResult(false);
            }

            return completionSource.Task;
        }

        /// <summary>
        /// Start of a palette drag. Assignable 3D buttons turn blue and non-assignable ones turn
        /// Dangerzone. Keyboard keys learn the dragged assignment, and every info element switches
        /// to its offer state as a drop target.
        /// </summary>
        private void OnStartedDraggingItem(AssignableKeyModel key)
        {
            UpdateDeviceKeyButtonStates(
                DeviceButtonState.OutlineBlue,
                DeviceButtonState.FilledBlue,
                DeviceButtonState.Dangerzone
            );
            UpdateKeyboardKeyStatesOnAssignmentDrag(key.KeyAssignment);

            foreach (var model in DeviceKeyAssignmentContainerControlModel.ConnectorLinesContainerModel.ConnectorLineInfoElementModels)
            {
                model.State = ConnectorLineInfoElementState.OfferState;
            }
        }

        /// <summary>
        /// Sends each device key's colours to the 3D view under its connector line id. Assignable
        /// keys get the normal and hover states; non-assignable keys get the third state for both.
        /// A null or empty DeviceKeys sends nothing.
        /// </summary>
        private void UpdateDeviceKeyButtonStates(
            DeviceButtonState normalDeviceButtonState = DeviceButtonState.OutlineBlue,
            DeviceButtonState mouseOverDeviceButtonState = DeviceButtonState.FilledBlue,
            DeviceButtonState notAssignableButtonState = DeviceButtonState.Dangerzone
        )
        {
            if (DeviceKeys?.Count > 0)
            {
                foreach (var model in DeviceKeys)
                {
                    var setStateEvent = new SetButtonStateEventArgs()
                    {
                        ButtonID = model.ConnectorLineInfoElement.Id,
                        NormalState = model.IsAssignable
                            ? normalDeviceButtonState
                            : notAssignableButtonState,
                        MouseOverState = model.IsAssignable
                            ? mouseOverDeviceButtonState
                            : notAssignableButtonState,
                    };

                    _device3DViewController.SetButtonState(setStateEvent);
                }
            }
        }

        /// <summary>
        /// Passes one state for all three roles, so non-assignable keys also lose their Dangerzone
        /// colour. By default every button returns to OutlineWhite.
        /// </summary>
        private void ResetDeviceKeysButtonStates(DeviceButtonState defaultState = DeviceButtonState.OutlineWhite)
        {
            UpdateDeviceKeyButtonStates(defaultState, defaultState, defaultState);
        }

        /// <summary>
        /// Assigns a palette item to a button. Display and colours are updated before the
        /// configurator is called. If storing fails, the method logs and returns before the reset,
        /// so the buttons keep the colours set by UpdateKeyAssignmentDisplay.
        /// </summary>
        private async Task AssignKeyAndUpdateDeviceState(int id, AssignableKeyModel key)
        {
            Console.WriteLine("ID: " + id);
            if (id == -1)
            {
                // The MouseButton with id -1 represents the complete mouse including wheel (so all buttons); so ignore
                // right mouse button click events
                return;
            }

            // Is this button assignable?
            // Devices without DeviceKeys and keys marked as not assignable are skipped
            if (DeviceKeys.Count() == 0 || DeviceKeys.FirstOrDefault(x => x.ConnectorLineInfoElement.Id == id)?.IsAssignable == false)
            {
                return;
            }

            // An id with no matching device key passes the check above, because null compared with
            // false is false. Nothing is stored unless the item carries an assignment and an info
            // element with that id exists; the reset and line redraw below still run in that case.
            if (key.KeyAssignment != null && DeviceKeyAssignmentContainerControlModel.ConnectorLinesContainerModel.ConnectorLineInfoElementModels.Any(x => x.Id.Equals(id)))
            {
                IKeyAssignment keyAssignment = null;
                // Software functions that need an extra argument are replaced by a newly built
                // one, which can open a file dialog. Everything else is stored as dragged.
                if (key.KeyAssignment is SoftwareFunction softwareFunction && softwareFunction.IsAdditionalArgumentNeeded(softwareFunction.SoftwareFunctionType))
                {
                    keyAssignment = CreateSoftwareFunctionWithAdditionalArgument(softwareFunction.SoftwareFunctionType);
                }
                else
                {
                    keyAssignment = key.KeyAssignment;
                }

                // Updates the info element title and assignability right away, then stores the
                // assignment for the current layer.
                UpdateKeyAssignmentDisplay(id, keyAssignment);

                try
                {
                    await _keyAssignmentConfigurator.ChangeKeyAssignmentConfiguration(DeviceId, id, CurrentLayer, keyAssignment);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Error while changing KeyAssignment");
                    return;
                }
            }

            // Reset 3D mouse key coloring, and draw new line for info element
            ResetDeviceKeysButtonStates();
            // The redrawn line takes its title from the dragged item's own assignment, or
            // "UNASSIGNED" when that is null. It uses the current rotation to find the original
            // pixel coordinates.
            await DrawSingleConnectorLineModelForAssignment(id, key.KeyAssignment, CurrentRotationState);
        }

        /// <summary>
        /// Replaces the info element for one button, taking its points from the original
        /// configuration entry for that button id and rotation. If no entry matches, nothing is
        /// drawn and the existing element remains. Removing before adding keeps at most one element
        /// per id in the collection.
        /// </summary>
        private async Task DrawSingleConnectorLineModelForAssignment(int id, IKeyAssignment keyAssignment, RotationState identifier)
        {
            var originalPayload = _config.DeviceKeys.SingleOrDefault(x => x.Id == id && x.LayerIdentifier == identifier.ToString());
            if (originalPayload == null)
            {
                return;
            }

            // Always use the pixel coordinates of the original payload, because the coordinates are updated when drag and drop happens.
            var connectorModel = new ConnectorLineInfoElementModel
            {
                Id = id,
                Title = keyAssignment?.FunctionName ?? "UNASSIGNED",
                Points = originalPayload.ConnectorLineInfoElement.Points,
                LinePointCollection = originalPayload.ConnectorLineInfoElement.LinePointCollection
            };

            var existingInfoElement = DeviceKeyAssignmentContainerControlModel.ConnectorLinesContainerModel.ConnectorLineInfoElementModels.SingleOrDefault(x => x.Id == id);
            if (existingInfoElement != null)
            {
                DeviceKeyAssignmentContainerControlModel.ConnectorLinesContainerModel.ConnectorLineInfoElementModels.Remove(existingInfoElement);
            }

            DeviceKeyAssignmentContainerControlModel.ConnectorLinesContainerModel.ConnectorLineInfoElementModels.Add(connectorModel);
            await RecalculateDevicePixelCoordinates();
        }

        /// <summary>
        /// The user can request the button ID at the current mouse position (the 3D device view) by asking the provider (IDevice3dViewController).
        /// For this, the call contains a callback function pointer. This callback is executed here. In the first step, the assignment is
        /// passed to the IKeyConfigurator.
        /// </summary>
        private void OnDroppedDraggedItem(AssignableKeyModel key)
        {
            // The assignment happens inside the callback. The reset of 3D colours and keyboard
            // drag state below follows directly after this request.
            _device3DViewController.GetMouseOverButtonID(new GetMouseOverButtonIDEventArgs
            {
                MouseOverCallBack = (int id) =>
                {
                    try
                    {
                        AssignKeyAndUpdateDeviceState(id, key);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Error assigning function");
                    }
                }
            });

            ResetDeviceKeysButtonStates();
            UpdateKeyboardKeyStatesOnAssignmentDrag(null);
        }

        /// <summary>
        /// Only OpenExternalProgram is supported: the file dialog starts in the user's documents
        /// folder. If it is cancelled, the function is still created, with a null argument. Any
        /// other type throws ArgumentException, which callers catch and log.
        /// </summary>
        private SoftwareFunction CreateSoftwareFunctionWithAdditionalArgument(SoftwareFunctionType type)
        {
            string additionalArgument = null;
            if (type == SoftwareFunctionType.OpenExternalProgram)
            {
                var dialog = new Microsoft.Win32.OpenFileDialog { InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) };
                if (dialog.ShowDialog() == true)
                {
                    additionalArgument = dialog.FileName;
                }

                return new SoftwareFunction(type, "Open Document", "Open Document", 0xE901, DeviceFamily.Mouse, additionalArgument);
            }

            throw new ArgumentException($"Creating software functions for type {type} not supported");
        }

        /// <summary>
        /// Looks the key up by its connector line id, updates its display, then sets the blue drag
        /// colours again. AssignKeyAndUpdateDeviceState replaces them with the reset after a
        /// successful store.
        /// </summary>
        private void UpdateKeyAssignmentDisplay(int buttonId, IKeyAssignment keyAssignment)
        {
            var mouseKey = DeviceKeys.Find(x => x.ConnectorLineInfoElement.Id.Equals(buttonId));
            UpdateKeyAssignmentDisplay(mouseKey, keyAssignment);

            UpdateDeviceKeyButtonStates(DeviceButtonState.OutlineBlue, DeviceButtonState.FilledBlue, DeviceButtonState.Dangerzone);
        }

        private void UpdateKeyAssignmentDisplay(DeviceKeyModel key, IKeyAssignment keyAssignment)
        {
            // Update the content of the info element
            if (key.ConnectorLineInfoElement != null)
            {
                key.ConnectorLineInfoElement.Title = keyAssignment.FunctionName;
            }

            // We support analog only for mouse, and a mouse does not have layers, therefore this is limited to the primary layer
            if (CurrentLayer == ButtonLayers.Primary)
            {
                // On the primary layer, key 0 becomes non-assignable once it holds the mouse
                // function with PrimaryKeyCode; any other key or assignment stays assignable. On
                // other layers every key stays assignable.
                key.IsAssignable = !(keyAssignment is MouseFunction mouseFunction && mouseFunction.Code == MouseFunction.PrimaryKeyCode && key.Id == 0 && CurrentLayer == ButtonLayers.Primary);
            }
            else
            {
                key.IsAssignable = true;
            }
        }

        /// <summary>
        /// Cancelled drag: buttons return to the default colour and every info element leaves its
        /// offer state.
        /// </summary>
        private void OnCanceledDraggingItem()
        {
            ResetDeviceKeysButtonStates();

            foreach (var model in DeviceKeyAssignmentContainerControlModel.ConnectorLinesContainerModel.ConnectorLineInfoElementModels)
            {
                model.State = ConnectorLineInfoElementState.NormalState;
            }
        }

        private void OnKeyboardKeyLayerModeChanged(ButtonLayers? mode)
        {
            // A null mode from the command is ignored. Otherwise the layer, the switch model and
            // every keyboard key move to the new layer together, so later assignments are stored
            // on the layer shown.
            if (mode is {} modeValue)
            {
                CurrentLayer = modeValue;
                DeviceKeyAssignmentContainerControlModel.KeyLayerSwitchModel.KeyLayerMode = modeValue;
                UpdateKeyboardKeyStatesOnLayerSwitch(modeValue);
            }
        }

        private void UpdateKeyboardKeyStatesOnLayerSwitch(ButtonLayers layer)
        {
            var keys = DeviceKeyAssignmentContainerControlModel.KeyboardModel.Keys;
            if (keys?.Count > 0)
            {
                foreach (var key in keys)
                {
                    key.SetKeyAssignmentLayer(layer);
                }
            }
        }

        /// <summary>
        /// Keeps at most one key selected. Clicking B while A is selected deselects A and selects
        /// B. Clicking the selected key again only toggles it off, so no key remains selected and
        /// SelectedKey is cleared. Otherwise the selection border is bound to the key's display
        /// data for the current layer.
        /// </summary>
        private void OnKeyboardKeyClicked(KeyboardKeyButtonModel key)
        {
            if (key is not null)
            {
                // if another key is currently selected, we need to toggle its state
                var otherSelectedKey = DeviceKeyAssignmentContainerControlModel.KeyboardModel.Keys.FirstOrDefault(k => k.IsSelected);

                if (otherSelectedKey is not null)
                {
                    otherSelectedKey.ToggleSelectionIfPossible();
                }

                if (key != otherSelectedKey)
                {
                    // toggle the selected state of the key
                    key.ToggleSelectionIfPossible();
                }

                // Runs after both toggles so every key's OtherIsSelected flag reflects the final
                // selection.
                UpdateKeyboardKeysOnKeySelection();

                if (!key.IsSelected)
                {
                    DeviceKeyAssignmentContainerControlModel.KeyboardModel.SelectedKey = null;

                    return;
                }

                // update the data context of the selection border
                if (!key.Layers.TryGetValue(CurrentLayer, out var selectedKey))
                {
                    _logger.LogError($"Key {key.Id} of Layer {CurrentLayer} could not be found");
                    return;
                }

                DeviceKeyAssignmentContainerControlModel.KeyboardModel.SelectedKey = selectedKey;
            }
        }

        private void UpdateKeyboardKeysOnKeySelection()
        {
            var keys = DeviceKeyAssignmentContainerControlModel.KeyboardModel.Keys;
            if (keys?.Count > 0)
            {
                var selectedKey = DeviceKeyAssignmentContainerControlModel.KeyboardModel.Keys.FirstOrDefault(k => k.IsSelected);

                foreach (var key in keys)
                {
                    // With no selection every key drops its OtherIsSelected flag. With a selection
                    // all other keys get it, and the selected key's own flag is left as it is.
                    if (selectedKey is null)
                    {
                        key.OtherIsSelected = false;
                    }
                    else if (key != selectedKey)
                    {
                        key.OtherIsSelected = true;
                    }

                    key.UpdateInteractionState();
                }
            }
        }

        /// <summary>
        /// Stores the assignment for the current layer without awaiting it, then updates the key's
        /// display at once. The key is looked up by its Id in the keyboard model.
        /// </summary>
        private void SetKeyboardKeyAssignment(int keyboardKeyNo, IKeyAssignment keyAssignment)
        {
            _keyAssignmentConfigurator.ChangeKeyAssignmentConfiguration(_deviceId, keyboardKeyNo, CurrentLayer, keyAssignment);

            DeviceKeyAssignmentContainerControlModel.KeyboardModel.Keys.Find(x => x.Id == keyboardKeyNo).SetKeyAssignment(keyAssignment);
        }

        /// <summary>
        /// Passing null, as the drop handler does, clears the dragged assignment from every key
        /// before its interaction state is recomputed.
        /// </summary>
        private void UpdateKeyboardKeyStatesOnAssignmentDrag(IKeyAssignment assignment)
        {
            var keys = DeviceKeyAssignmentContainerControlModel.KeyboardModel?.Keys;
            if (keys?.Count > 0)
            {
                foreach (var key in keys)
                {
                    key.DraggedAssignment = assignment;
                    key.UpdateInteractionState();
                }
            }
        }

        /// <summary>
        /// Marks the hovered key and every other key as OtherMouseHover. The hovered key's own
        /// OtherMouseHover flag is not touched here; KeyboardKeyOnMouseLeave clears both flags on
        /// all keys.
        /// </summary>
        private void KeyboardKeyOnMouseEnter(KeyboardKeyButtonModel key)
        {
            key.MouseHover = true;
            var keys = DeviceKeyAssignmentContainerControlModel.KeyboardModel?.Keys;
            if (keys?.Count > 0)
            {
                foreach (var keyOfModel in keys)
                {
                    if (keyOfModel.Id != key.Id)
                    {
                        keyOfModel.MouseHover = false;
                        keyOfModel.OtherMouseHover = true;
                    }

                    keyOfModel.UpdateInteractionState();
                }
            }
        }

        private void KeyboardKeyOnMouseLeave(KeyboardKeyButtonModel key)
        {
            var keys = DeviceKeyAssignmentContainerControlModel.KeyboardModel?.Keys;
            if (keys?.Count > 0)
            {
                foreach (var keyOfModel in keys)
                {
                    keyOfModel.MouseHover = false;
                    keyOfModel.OtherMouseHover = false;
                    keyOfModel.UpdateInteractionState();
                }
            }
        }

        /// <summary>
        /// Wraps each stored macro as a palette entry. If loading fails part way, the error is
        /// logged and the entries built so far are returned, possibly none, so the palette still
        /// gets a list.
        /// </summary>
        private async Task<ObservableCollection<AssignableKeyModel>> GetAllMacros()
        {
            ObservableCollection<AssignableKeyModel> macroList = new();
            try
            {
                foreach (var macroDto in await _macroStorageProvider.GetAllMacros())
                {
                    var model = new AssignableKeyModel
                    {
                        Title = macroDto.FunctionName,
                        KeyAssignment = new Macro(macroDto),
                    };

                    macroList.Add(model);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Error loading list of macros: {Environment.NewLine}{ex.Message}");
            }

            return macroList;
        }

        /// <summary>
        /// Reloads macros when MacroListUpdatedEvent fires. One callback replaces the palette's
        /// list and the other logs a failure.
        /// </summary>
        private void UpdateMacroList()
        {
            GetAllMacros().Await(
                macroList => KeysContainerControlModel.MacroList = macroList,
                exception => _logger.LogError(exception, "Error loading Macros")
            );
        }

        /// <summary>
        /// Reapplies the current layer to the switch model and all keyboard keys without changing
        /// it.
        /// </summary>
        public void UpdateKeyboardKeyLayerMode()
        {
            OnKeyboardKeyLayerModeChanged(CurrentLayer);
        }
    }
}
