/*
 * Builds the keyboard settings view model, which has one setting: automatic standby. The
 * constructor copies the incoming keyboard configuration into a SettingModel whose button command
 * goes to OnSettingsChangedCommand, then registers that setting with the base container. The
 * handler opens an editing flyout when the model reports its custom menu as open, and in every
 * case stores an AutomaticStandbyConfigurationModel argument as the current configuration. The
 * flyout sends its changes back through the same handler, and its close command returns every
 * registered button to idle. Opening and closing reach the view only through the base-class
 * commands, each called with a null check.
 */
using Prism.Commands;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Altevex.Controls.Molecules;
using Altevex.AltevexApplication.DeviceConfig.Keyboard;
using Altevex.WPF.Abstractions;
using Altevex.WPF.Device.DeviceView.Models;
using Altevex.WPF.Device.DeviceView.Tabs.GeneralControls;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.KeyboardControls
{
    public class KeyboardSettingsControlModel : SettingContainerControlModel
    {
        private IKeyboardConfigurator _keyboardConfigurator;
        private Guid _deviceId;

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

        /// <summary>
        /// The mapping runs before _keyboardConfigurator is assigned, and none of the mapping code
        /// reads that field.
        /// </summary>
        public KeyboardSettingsControlModel(KeyboardConfigurationModel config, IKeyboardConfigurator KeyboardConfigurator) : base(config)
        {
            MapKeyboardConfiguration(config);
            _keyboardConfigurator = KeyboardConfigurator;
        }
        /// <summary>
        /// This is a static field, so every instance shares one info box. Static initializers run
        /// before any instance constructor, so the field is already set when
        /// MapKeyboardConfiguration reads it.
        /// </summary>
        private static InfoBoxModel InfoBoxContent = new InfoBoxModel
        {
            Title = "About Topic:",
            Text = "Lorizzle ipsum dolor yippi yo amizzle, dawg, gravida vizzle, for sure." +
                   "Lorizzle ipsum dolor yippi yo amizzle, dawg, gravida vizzle, for sure."
        };

        private void MapKeyboardConfiguration(KeyboardConfigurationModel config)
        {
            _deviceId = config.DeviceId;
            // The configuration is a separate AutomaticStandbyConfigurationModel filled field by
            // field, so replacing the setting's Configuration later does not change
            // config.AutomaticStandbyConfigurationModel.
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
                ButtonCommand = new DelegateCommand<object>(async (setting) =>
                {
                    await OnSettingsChangedCommand(setting);
                }),
                InfoBoxContent = InfoBoxContent
            };
            // This registers the setting with the base container, which lets
            // CloseFlyoutsAndIdleButtons reset it along with the other configuration buttons.
            AddStateAwareConfigurationButton(AutomaticStandbySetting);
        }
        /// <summary>
        /// Returns true only for ICustomCapableConfigurationModel instances whose
        /// IsCustomMenuOpenned is set. A null argument or any other type gives false.
        /// </summary>
        private bool ShouldOpenCustomMenuFlyout(object setting)
            => setting is ICustomCapableConfigurationModel model && model.IsCustomMenuOpenned;

        private void OpenCustomMenuFlyout(object setting)
        {
            if (setting is AutomaticStandbyConfigurationModel)
            {
                // The flyout edits a copy of the incoming setting with Active and
                // IsCustomMenuOpenned forced to true. The displayed setting changes only when
                // ChangedSettingCommand hands a model back to OnSettingsChangedCommand.
                AutomaticStandbySettingControlModel = new SettingsFlyoutControlModel
                {
                    Title = "AUTO-STANDBY",
                    Configuration = new AutomaticStandbyConfigurationModel((AutomaticStandbyConfigurationModel)setting)
                    {
                        Active = true,
                        IsCustomMenuOpenned = true
                    },
                    ChangedSettingCommand = new DelegateCommand<object>(async (model) =>
                    {
                        await OnSettingsChangedCommand(model);
                    }),
                    CloseBoxCommand = new DelegateCommand(() =>
                    {
                        CloseFlyoutsAndIdleButtons();
                    })
                };

                // If no view has bound OpenSettingsBoxCommand, nothing opens, but the flyout model
                // stays stored in AutomaticStandbySettingControlModel.
                OpenSettingsBoxCommand?.Execute(AutomaticStandbySettingControlModel);
            }
        }

        /// <summary>
        /// The flyout check runs first, and the configuration is then stored even when a flyout was
        /// opened. For example, a model with IsCustomMenuOpenned true both opens the flyout and
        /// becomes AutomaticStandbySetting.Configuration. An argument of any other type changes
        /// nothing.
        /// </summary>
        private async Task OnSettingsChangedCommand(object setting)
        {
            if (ShouldOpenCustomMenuFlyout(setting))
            {
                OpenCustomMenuFlyout(setting);
            }

            if (setting is AutomaticStandbyConfigurationModel config)
            {
                AutomaticStandbySetting.Configuration = config;
            }
        }
        /// <summary>
        /// Both boxes are closed first. Then each registered button goes back to Idle with its
        /// value picker in ActiveFocus.
        /// </summary>
        public override void CloseFlyoutsAndIdleButtons()
        {
            CloseSelectionBoxCommand?.Execute();
            CloseSettingsBoxCommand?.Execute();

            foreach (var button in _configurationButtons)
            {
                button.State = SettingState.Idle;
                button.ValuePickerState = ValuePickerControlState.ActiveFocus;
            }
        }

        protected override void OpenWindowsSettings()
        {
            // Opens the Windows keyboard accessibility settings page by handing an ms-settings URI
            // to explorer.
            Process.Start("explorer", "/e, ms-settings:easeofaccess-keyboard");
        }
    }
}
