/*
 * Builds the mouse settings view model. MapMouseConfiguration turns the incoming mouse
 * configuration into six SettingModel entries, binds each one's button command to a handler, and
 * registers all six with the base container. The angle snapping and polling rate handlers await
 * the mouse configurator and update the displayed setting only when it returns true. The lift-off
 * handler sends its change without awaiting and stores the model either way. Zero debounce, power
 * saving and automatic standby change only local state, and automatic standby can open a flyout
 * editor whose changes return through the same handler. OnCloseBoxSelection closes both boxes and
 * resets all six settings together.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

using Altevex.Controls.Molecules;
using Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;
using Altevex.WPF.Abstractions;
using Altevex.WPF.Device.DeviceView.Models;
using Altevex.WPF.Device.DeviceView.Tabs.GeneralControls;
using Altevex.AltevexApplication.DeviceConfig.Mouse;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.MouseControls
{
    public class MouseSettingsControlModel : SettingContainerControlModel
    {
        /// <summary>
        /// Used by the angle snapping, polling rate and lift-off handlers to send changes for the
        /// DeviceId captured when the settings were mapped.
        /// </summary>
        private readonly IMouseConfigurator _mouseConfigurator;

        private SettingModel<LiftOffDistanceConfigurationModel> _liftOffDistanceSetting;
        public SettingModel<LiftOffDistanceConfigurationModel> LiftOffDistanceSetting
        {
            get { return _liftOffDistanceSetting; }
            set { SetProperty(ref _liftOffDistanceSetting, value); }
        }

        /// <summary>
        /// Angle snapping and zero debounce are exposed through IActivableConfigurationModel. Their
        /// handlers therefore replace Configuration with a new concrete model built from the Active
        /// flag.
        /// </summary>
        private SettingModel<IActivableConfigurationModel> _angleSnappingSetting;
        public SettingModel<IActivableConfigurationModel> AngleSnappingSetting
        {
            get { return _angleSnappingSetting; }
            set { SetProperty(ref _angleSnappingSetting, value); }
        }

        private SettingModel<PollingRateConfigurationModel> _pollingRateSetting;
        public SettingModel<PollingRateConfigurationModel> PollingRateSetting
        {
            get { return _pollingRateSetting; }
            set { SetProperty(ref _pollingRateSetting, value); }
        }

        private SettingModel<IActivableConfigurationModel> _zeroDebounceSetting;
        public SettingModel<IActivableConfigurationModel> ZeroDebounceSetting
        {
            get { return _zeroDebounceSetting; }
            set { SetProperty(ref _zeroDebounceSetting, value); }
        }

        private SettingModel<AutomaticStandbyConfigurationModel> _automaticStandbySetting;
        public SettingModel<AutomaticStandbyConfigurationModel> AutomaticStandbySetting
        {
            get { return _automaticStandbySetting; }
            set { SetProperty(ref _automaticStandbySetting, value); }
        }

        private ISettingsFlyoutControlModel _automaticStandbySettingControlModel;
        public ISettingsFlyoutControlModel AutomaticStandbySettingControlModel
        {
            get { return _automaticStandbySettingControlModel; }
            set { SetProperty(ref _automaticStandbySettingControlModel, value); }
        }

        private SettingModel<PowerSavingConfigurationModel> _powerSavingSetting;
        public SettingModel<PowerSavingConfigurationModel> PowerSavingSetting
        {
            get { return _powerSavingSetting; }
            set { SetProperty(ref _powerSavingSetting, value); }
        }

        /// <summary>
        /// The command lambdas built during mapping capture config.DeviceId, so each handler
        /// targets the device passed to this constructor.
        /// </summary>
        public MouseSettingsControlModel(MouseConfigurationModel config, IMouseConfigurator mouseConfigurator) : base(config)
        {
            _mouseConfigurator = mouseConfigurator;

            MapMouseConfiguration(config);
        }

        private void MapMouseConfiguration(MouseConfigurationModel config)
        {
            // Angle snapping starts from the incoming model instance itself, unlike automatic
            // standby below, which is copied field by field.
            AngleSnappingSetting = new SettingModel<IActivableConfigurationModel>
            {
                Configuration = config.AngleSnappingConfigurationModel,
                ValueStateActive = config.AngleSnappingConfigurationModel.Active,
                ButtonCommand = new Prism.Commands.DelegateCommand<object>(async (arg) =>
                {
                    await AngleSnappingButtonCommand(config.DeviceId, arg);
                }),
                InfoBoxContent = new InfoBoxModel
                {
                    Title = "Angle Snapping",
                    Text = "Lorizzle ipsum dolor yippi yo amizzle, dawg, gravida vizzle, for sure. ",
                    ImageUri = "../../../../Resources/Assets/Aimo/Pictures/purpleness.jpg"
                }
            };

            // Polling rate gets no ValueStateActive or info box. The AvailableRates held here
            // carry over into every replacement configuration that PollingRateButtonCommand
            // builds.
            PollingRateSetting = new SettingModel<PollingRateConfigurationModel>
            {
                Configuration = config.PollingRateConfigurationModel,
                ButtonCommand = new Prism.Commands.DelegateCommand<object>(async (arg) =>
                {
                    await PollingRateButtonCommand(config.DeviceId, arg);
                })
            };

            LiftOffDistanceSetting = new SettingModel<LiftOffDistanceConfigurationModel>
            {
                Configuration = config.LiftOffDistanceConfigurationModel,
                ButtonCommand = new Prism.Commands.DelegateCommand<object>((s) =>
                {
                    LiftOffButtonCommand(config.DeviceId, s);
                })
            };

            ZeroDebounceSetting = new SettingModel<IActivableConfigurationModel>
            {
                Configuration = config.ZeroDebounceConfigurationModel,
                ValueStateActive = config.ZeroDebounceConfigurationModel.Active,
                ButtonCommand = new Prism.Commands.DelegateCommand<object>(s =>
                        {
                            ZeroDebounceCommand(config.DeviceId, s);
                        }),
                InfoBoxContent = new InfoBoxModel
                {
                    Title = "Zero Debounce",
                    Text = "Lorizzle ipsum dolor yippi yo amizzle, dawg, gravida vizzle, for sure. ",
                    ImageUri = "../../../../Resources/Assets/Aimo/Pictures/purpleness.jpg"
                }
            };

            // The button handler receives Guid.Empty, and AutomaticStandbySettingsChangedCommand
            // does not read its id. The "as" cast turns any argument that is not an
            // AutomaticStandbyConfigurationModel into null, and the handler returns on null.
            AutomaticStandbySetting = new SettingModel<AutomaticStandbyConfigurationModel>
            {
                Configuration = new AutomaticStandbyConfigurationModel(config.AutomaticStandbyConfigurationModel.Active, false)
                {
                    IlluminationEnabled = config.AutomaticStandbyConfigurationModel.IlluminationEnabled,
                    SensorEnabled = config.AutomaticStandbyConfigurationModel.SensorEnabled,
                    SecButtonsEnabled = config.AutomaticStandbyConfigurationModel.SecButtonsEnabled,
                    StandbyTimer = config.AutomaticStandbyConfigurationModel.StandbyTimer
                },
                ValueStateActive = config.AutomaticStandbyConfigurationModel.Active,
                ButtonCommand = new Prism.Commands.DelegateCommand<object>(async (setting) =>
                {
                    await AutomaticStandbySettingsChangedCommand(Guid.Empty, setting as AutomaticStandbyConfigurationModel);
                }),
                InfoBoxContent = new InfoBoxModel
                {
                    Title = "Automatic Standby",
                    Text = "Lorizzle ipsum dolor yippi yo amizzle, dawg, gravida vizzle, for sure." +
                           "Lorizzle ipsum dolor yippi yo amizzle, dawg, gravida vizzle, for sure.",
                    ImageUri = "../../../../Resources/Assets/Aimo/Pictures/purpleness.jpg"
                }
            };

            // When the power saving handler finishes or rejects a model, it closes the boxes
            // through OnCloseBoxSelection; it does not set the state to Idle directly.
            PowerSavingSetting = new SettingModel<PowerSavingConfigurationModel>
            {
                Configuration = config.PowerSavingConfigurationModel,
                ButtonCommand = new Prism.Commands.DelegateCommand<object>((setting) =>
                   {
                       PowerSavingCommand(config.DeviceId, setting);
                   }),
                InfoBoxContent = new InfoBoxModel
                {
                    Title = "Power Saving",
                    Text = "Lorizzle ipsum dolor yippi yo amizzle, dawg, gravida vizzle, for sure." +
                           "Lorizzle ipsum dolor yippi yo amizzle, dawg, gravida vizzle, for sure.",
                    ImageUri = "../../../../Resources/Assets/Aimo/Pictures/purpleness.jpg"
                }
            };

            // Registration lets the base container track these buttons. The setting properties
            // must already be assigned at this point, since each call receives the current
            // property value.
            AddStateAwareConfigurationButton(AngleSnappingSetting);
            AddStateAwareConfigurationButton(PollingRateSetting);
            AddStateAwareConfigurationButton(LiftOffDistanceSetting);
            AddStateAwareConfigurationButton(ZeroDebounceSetting);
            AddStateAwareConfigurationButton(AutomaticStandbySetting);
            AddStateAwareConfigurationButton(PowerSavingSetting);
        }

        /// <summary>
        /// Opens the Windows mouse and touchpad settings page through explorer.
        /// </summary>
        protected override void OpenWindowsSettings()
        {
            Process.Start("explorer", "/e, ms-settings:mousetouchpad");
        }

        /// <summary>
        /// A null argument returns before the Idle reset, which leaves the setting's state as it
        /// was. For example, an argument with Active true sends ON. On a true result, a new model
        /// with Active true is stored and ValueStateActive becomes true. On a false result, only
        /// the state returns to Idle.
        /// </summary>
        private async Task AngleSnappingButtonCommand(Guid id, object commandArgument)
        {
            if (commandArgument == null)
            {
                return;
            }

            AngleSnappingConfigurationModel angleSnappingConfigurationModel = commandArgument as AngleSnappingConfigurationModel;
            if (angleSnappingConfigurationModel != null)
            {
                AngleSnappingConfigurationChange change = angleSnappingConfigurationModel.Active
                                                                ? AngleSnappingConfigurationChange.ON
                                                                : AngleSnappingConfigurationChange.OFF;

                if (await _mouseConfigurator.ChangeAngleSnapingConfiguration(id, change))
                {
                    AngleSnappingSetting.Configuration = new AngleSnappingConfigurationModel(angleSnappingConfigurationModel.Active);
                    AngleSnappingSetting.ValueStateActive = angleSnappingConfigurationModel.Active;
                }
            }
            AngleSnappingSetting.State = SettingState.Idle;
        }

        /// <summary>
        /// The argument must be a boxed int. For example, 1000 is sent to the configurator, and on
        /// success the configuration becomes a new model with the same AvailableRates and Rate
        /// 1000. Any other argument skips the call, and the state goes back to Idle in both cases.
        /// </summary>
        private async Task PollingRateButtonCommand(Guid id, object arg)
        {
            if (arg is int)
            {
                var pRate = (int)arg;
                if (await _mouseConfigurator.ChangePollingRateConfiguration(id, pRate))
                {
                    PollingRateSetting.Configuration = new PollingRateConfigurationModel
                    {
                        AvailableRates = PollingRateSetting.Configuration.AvailableRates,
                        Rate = pRate
                    };
                }
            }
            PollingRateSetting.State = SettingState.Idle;
        }

        /// <summary>
        /// A change is sent only when the custom menu is closed and Level is a defined value of
        /// LiftoffDistanceConfigurationChange. The call's return value is not used, and the
        /// argument becomes the configuration whether or not anything was sent.
        /// </summary>
        private void LiftOffButtonCommand(Guid id, object arg)
        {
            LiftOffDistanceConfigurationModel liftOffModel = arg as LiftOffDistanceConfigurationModel;
            if (liftOffModel != null)
            {
                if (!liftOffModel.IsCustomMenuOpenned)
                {
                    if (Enum.IsDefined(typeof(LiftoffDistanceConfigurationChange), liftOffModel.Level))
                    {
                        LiftoffDistanceConfigurationChange change = (LiftoffDistanceConfigurationChange)liftOffModel.Level;

                        _mouseConfigurator.ChangeLiftoffDistanceConfiguration(id, change);
                    }
                }

                LiftOffDistanceSetting.Configuration = liftOffModel;
            }
            LiftOffDistanceSetting.State = SettingState.Idle;
        }

        /// <summary>
        /// Nothing is sent to the configurator here. Only the displayed configuration and
        /// ValueStateActive follow the argument's Active flag.
        /// </summary>
        private void ZeroDebounceCommand(Guid id, object arg)
        {
            ZeroDebounceConfigurationModel debounceConfigurationModel = arg as ZeroDebounceConfigurationModel;
            if (debounceConfigurationModel != null)
            {
                ZeroDebounceSetting.Configuration = new ZeroDebounceConfigurationModel(debounceConfigurationModel.Active);
                ZeroDebounceSetting.ValueStateActive = debounceConfigurationModel.Active;
            }
            ZeroDebounceSetting.State = SettingState.Idle;
        }

        /// <summary>
        /// A null model returns without any change. Otherwise the flyout check runs first, and the
        /// model is then stored, so a model with its custom menu open both opens the flyout and
        /// becomes the configuration.
        /// </summary>
        private async Task AutomaticStandbySettingsChangedCommand(Guid deviceId, AutomaticStandbyConfigurationModel configurationModel)
        {
            if (ShouldOpenCustomMenuFlyout(configurationModel) && configurationModel != null)
            {
                OpenCustomMenuFlyout(configurationModel);
            }
            if (configurationModel == null)
            {
                return;
            }

            AutomaticStandbySetting.Configuration = configurationModel;
        }

        /// <summary>
        /// An argument that is not a PowerSavingConfigurationModel returns without closing
        /// anything. A model with its custom menu open only closes the boxes. Any other model is
        /// stored first and the boxes are closed afterwards.
        /// </summary>
        private void PowerSavingCommand(Guid deviceId, object setting)
        {
            if (!(setting is PowerSavingConfigurationModel configurationModel))
            {
                return;
            }

            if (configurationModel.IsCustomMenuOpenned)
            {
                OnCloseBoxSelection();
                return;
            }

            PowerSavingSetting.Configuration = configurationModel;

            OnCloseBoxSelection();
        }

        /// <summary>
        /// True only for ICustomCapableConfigurationModel instances with IsCustomMenuOpenned set.
        /// Null and any other type give false.
        /// </summary>
        private bool ShouldOpenCustomMenuFlyout(object setting)
            => setting is ICustomCapableConfigurationModel model && model.IsCustomMenuOpenned;

        /// <summary>
        /// An argument that is not an AutomaticStandbyConfigurationModel returns at once. Otherwise
        /// the flyout edits a copy with Active and IsCustomMenuOpenned forced to true, and its
        /// typed ChangedSettingCommand feeds each edit back to
        /// AutomaticStandbySettingsChangedCommand.
        /// </summary>
        private void OpenCustomMenuFlyout(object setting)
        {
            if (!(setting is AutomaticStandbyConfigurationModel automaticStandbyConfiguration))
            {
                return;
            }

            AutomaticStandbySettingControlModel = new SettingsFlyoutControlModel
            {
                Title = "AUTO-STANDBY",
                Configuration = new AutomaticStandbyConfigurationModel(automaticStandbyConfiguration)
                {
                    Active = true,
                    IsCustomMenuOpenned = true
                },
                ChangedSettingCommand = new Prism.Commands.DelegateCommand<AutomaticStandbyConfigurationModel>(async (model) =>
                {
                    await AutomaticStandbySettingsChangedCommand(Guid.Empty, model);
                }),
                CloseBoxCommand = new Prism.Commands.DelegateCommand(() =>
                {
                    CloseFlyoutsAndIdleButtons();
                })
            };

            // If OpenSettingsBoxCommand is null, the flyout model is stored but never shown.
            OpenSettingsBoxCommand?.Execute(AutomaticStandbySettingControlModel);
        }

        /// <summary>
        /// The selection box closes before the settings box. Each of the six settings is then set
        /// to Idle with its value picker in ActiveFocus, named one by one here rather than reached
        /// by looping over the base button list.
        /// </summary>
        private void OnCloseBoxSelection()
        {
            CloseSelectionBoxCommand?.Execute();
            CloseSettingsBoxCommand?.Execute();

            LiftOffDistanceSetting.State = SettingState.Idle;
            LiftOffDistanceSetting.ValuePickerState = ValuePickerControlState.ActiveFocus;
            AngleSnappingSetting.State = SettingState.Idle;
            AngleSnappingSetting.ValuePickerState = ValuePickerControlState.ActiveFocus;
            PollingRateSetting.State = SettingState.Idle;
            PollingRateSetting.ValuePickerState = ValuePickerControlState.ActiveFocus;
            ZeroDebounceSetting.State = SettingState.Idle;
            ZeroDebounceSetting.ValuePickerState = ValuePickerControlState.ActiveFocus;
            AutomaticStandbySetting.State = SettingState.Idle;
            AutomaticStandbySetting.ValuePickerState = ValuePickerControlState.ActiveFocus;
            PowerSavingSetting.State = SettingState.Idle;
            PowerSavingSetting.ValuePickerState = ValuePickerControlState.ActiveFocus;
        }
    }
}
