/*
 * Drives a device's equalizer tab. Each navigation to the tab subscribes to profile-change and
 * encoder-wheel events, publishes a page-visit notification, and maps the headset configuration
 * passed in the navigation parameters into three control models: a header, a container holding ten
 * band sliders, and the bass and treble boost model. A profile change for the same device rebuilds
 * all three models, while an encoder-wheel event only updates the boost levels in place.
 * Navigating away removes both subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MediatR;
using Altevex.AltevexApplication.DeviceConfig.Headset;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.SharedCore.Abstractions;
using Altevex.WPF.Device.DeviceView.Models;
using Altevex.WPF.Device.DeviceView.Tabs.EQSettings.Controls;
using Altevex.WPF.Device.DeviceView.Tabs.GeneralControls;
using Altevex.WPF.WpfApplication.UiEvents;
using Altevex.WPF.WpfApplication.UiEvents.SettingChangedEvents;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.Device.DeviceView.Tabs.EQSettings
{
    public class DeviceEQConfigurationTabViewModel : BindableBase, IJournalAware, INavigationAware
    {
        private readonly IHeadsetConfigurator _headsetConfigurator;
        private readonly IMediator _mediator;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Set by MapConfigurationToProps; until then it holds Guid.Empty, and the event filters
        /// compare against that.
        /// </summary>
        private Guid _deviceId;
        private List<DeviceKeyModel> _assignedKeys;

        public const double ConfigMenuMinWidth = 637;
        public const double ConfigMenuMaxWidth = 800;

        private EQHeaderControlModel _eqHeaderControlModel;
        private EQContainerControlModel _eqContainerControlModel;
        private EQBassTrebleBoostControlModel _eQBassTrebleBoostControlModel;

        public DeviceEQConfigurationTabViewModel(IHeadsetConfigurator headsetConfigurator, IMediator mediator,
            IEventAggregator eventAggregator)
        {
            _headsetConfigurator = headsetConfigurator;
            _mediator = mediator;
            _eventAggregator = eventAggregator;
        }

        public EQHeaderControlModel EQHeaderControlModel
        {
            get => _eqHeaderControlModel;
            set => SetProperty(ref _eqHeaderControlModel, value);
        }

        public EQContainerControlModel EQContainerControlModel
        {
            get => _eqContainerControlModel;
            set => SetProperty(ref _eqContainerControlModel, value);
        }

        public EQBassTrebleBoostControlModel EQBassTrebleBoostControlModel
        {
            get => _eQBassTrebleBoostControlModel;
            set => SetProperty(ref _eQBassTrebleBoostControlModel, value);
        }

        /// <summary>
        /// Returning false means Prism does not reuse this instance for a later navigation request,
        /// so each navigation gets a fresh view model.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => false;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            _eventAggregator.GetEvent<ProfileChangedUiEvent>().Unsubscribe(OnProfileChanged);
            // The encoder-wheel subscription keeps a strong reference to this handler, so this
            // unsubscribe is what releases it.
            _eventAggregator.GetEvent<EncoderWheelChangeUiEvent>().Unsubscribe(OnEncoderWheelValueChangedFromDevice);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The subscriptions are made before mapping, so an event that arrives first is checked
            // against the default _deviceId.
            _eventAggregator.GetEvent<ProfileChangedUiEvent>().Subscribe(OnProfileChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<EncoderWheelChangeUiEvent>().Subscribe(
                OnEncoderWheelValueChangedFromDevice,
                ThreadOption.UIThread,
                keepSubscriberReferenceAlive: true,
                IsEqTabUiUpdate);

            // The publish task is discarded rather than awaited: navigation does not wait for it,
            // and its failures are not observed here.
            _ = _mediator
                .Publish(new PageVisitNotification("DeviceEQConfigurationTab", "DeviceConfigurationPage"))
                .ConfigureAwait(false);

            if (navigationContext.Parameters.TryGetValue<DeviceConfigurationUiModel>(
                "DeviceTabConfigurationParameter", out var deviceTabConfiguration))
            {
                // The as cast gives null for a configuration that is not a headset, and
                // MapConfigurationToProps then returns without changing anything.
                MapConfigurationToProps(deviceTabConfiguration as HeadsetConfigurationModel);
            }
        }

        private bool IsEqTabUiUpdate((Guid DeviceId, SoftwareFunctionType function, double value) notification)
        {
            // Only bass and treble boost levels for this device pass the filter, so the handler
            // below does not check the device id.
            return notification.DeviceId == _deviceId && (notification.function ==
                                                          SoftwareFunctionType.BassBoostLevel ||
                                                          notification.function ==
                                                          SoftwareFunctionType.TrebleBoostLevel);
        }

        private void OnEncoderWheelValueChangedFromDevice((Guid deviceId, SoftwareFunctionType function,
            double value) notification)
        {
            if (notification.function == SoftwareFunctionType.BassBoostLevel)
            {
                // The device reports a fraction, which is converted to the slider's percent: 0.35
                // becomes 35. The setter only updates bindings and calls no configurator method.
                EQBassTrebleBoostControlModel.BassBoostLevel = notification.value * 100;

                // A positive level re-enables a disabled boost. A level of zero leaves the flag as
                // it is and never disables the boost.
                if (notification.value > 0 && EQBassTrebleBoostControlModel.IsBassBoostDisabled)
                {
                    EQBassTrebleBoostControlModel.IsBassBoostDisabled = false;
                }
            }
            else if (notification.function == SoftwareFunctionType.TrebleBoostLevel)
            {
                EQBassTrebleBoostControlModel.TrebleBoostLevel = notification.value * 100;
                if (notification.value > 0 && EQBassTrebleBoostControlModel.IsTrebleBoostDisabled)
                {
                    EQBassTrebleBoostControlModel.IsTrebleBoostDisabled = false;
                }
            }
        }

        private void OnProfileChanged(ProfileChangedUiEventParameters parameters)
        {
            // Events for other devices are ignored, and a matching event replaces every control
            // model.
            if (parameters.DeviceConfigurationModel.DeviceId == _deviceId)
            {
                MapConfigurationToProps(parameters.DeviceConfigurationModel as HeadsetConfigurationModel);
            }
        }

        private void MapConfigurationToProps(HeadsetConfigurationModel config)
        {
            if (config == null)
            {
                return;
            }

            // These fields are updated before the band check, so if it throws they describe the
            // new configuration while the control models still belong to the previous one.
            _deviceId = config.DeviceId;
            _assignedKeys = config.DeviceKeys;

            // Exactly ten bands are required, and the throw happens before any control model is
            // replaced.
            if (config.EqualizerConfiguration.Bands.Count != 10)
            {
                throw new ArgumentException(
                    $"Expected 10 EQ band, but device configuration contains {config.EqualizerConfiguration.Bands.Count} instead");
            }

            EQContainerControlModel = new EQContainerControlModel(_headsetConfigurator, config.DeviceId)
            {
                DeviceInformation = new DeviceInformationControlModel(config.Name),
                EQTooltipContainerControlModel = new EQTooltipContainerControlModel()
            };

            // The enabled flags are negated into disabled flags, and the fractional levels are
            // scaled to percent, for example 0.5 to 50.
            EQBassTrebleBoostControlModel = new EQBassTrebleBoostControlModel(_headsetConfigurator,
                config.DeviceId,
                !config.EqualizerConfiguration.SoundBoostConfiguration.IsBassBoostEnabled,
                !config.EqualizerConfiguration.SoundBoostConfiguration.IsTrebleBoosEnabled,
                config.EqualizerConfiguration.SoundBoostConfiguration.TrebleBoostLevel * 100,
                config.EqualizerConfiguration.SoundBoostConfiguration.BassBoostLevel * 100);


            var isActive = config.EqualizerConfiguration.IsActive;
            // The header is created after the container because it receives that container
            // instance's ToggleEqualizerState delegate.
            EQHeaderControlModel = new EQHeaderControlModel(isActive,
                EQContainerControlModel.ToggleEqualizerState);

            EQContainerControlModel.EQBandSliderControlModels = new List<EQBandSliderControlModel>();
            for (int i = 0; i < 10; i++)
            {
                // Copies the loop variable so each closure captures its own band index; capturing
                // i directly would give every callback the final value 10.
                var index = i;
                EQContainerControlModel.EQBandSliderControlModels.Add(InitializeBandModel(config, index,
                    EQContainerControlModel.ChangeEqBandValue,
                    _ =>
                    {
                        EQContainerControlModel.OnEQSliderMouseEnter();
                        return 0;
                    },
                    _ =>
                    {
                        EQContainerControlModel.OnEQSliderMouseLeave();
                        return 0;
                    },
                    (_, relativePosition, value) =>
                    {
                        // Uses the captured index rather than the band id argument; the two are
                        // equal because each slider's bandId is its index.
                        EQContainerControlModel.OnEQSliderMouseMove(index, relativePosition, value);
                        return 0;
                    }));
            }
        }

        private static EQBandSliderControlModel InitializeBandModel(HeadsetConfigurationModel config, int bandId,
            Func<int, double, Task<bool>> handleChange, Func<int, int> mouseEnter, Func<int, int> mouseLeave,
            Func<int, double, double, int> mouseMove)
        {
            // Every slider starts enabled with a range of -18 to 18, and a stored gain outside
            // that range is clamped, for example 20 to 18.
            return new EQBandSliderControlModel(bandId, true,
                config.EqualizerConfiguration.Bands[bandId].GainValue,
                -18, 18, handleChange, mouseEnter, mouseLeave, mouseMove);
        }

        /// <summary>
        /// Keeps this tab out of the Prism navigation journal.
        /// </summary>
        public bool PersistInHistory() => false;
    }
}
