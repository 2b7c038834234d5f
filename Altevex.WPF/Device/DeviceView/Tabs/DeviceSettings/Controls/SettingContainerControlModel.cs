/*
 * View-model for a device's settings panel. The constructor builds the information, firmware and
 * battery sub-models from one device configuration and wires the Windows-settings command. Every
 * other command stays null until something assigns it. Configuration buttons registered through
 * AddStateAwareConfigurationButton report state changes back here, so that at most one registered
 * button stays Active at a time, apart from buttons waiting to write. CloseFlyoutsAndIdleButtons
 * returns the panel to its resting state.
 */
using Altevex.WPF.Device.DeviceView.Models;
using Altevex.WPF.Device.DeviceView.Tabs.GeneralControls;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls
{
    public class SettingContainerControlModel : BindableBase
    {
        private DeviceInformationControlModel _deviceInformation;
        public DeviceInformationControlModel DeviceInformation { get => _deviceInformation; set => SetProperty(ref _deviceInformation, value); }

        private DeviceBatteryStatusControlModel _deviceBatteryStatus;
        public DeviceBatteryStatusControlModel DeviceBatteryStatus { get => _deviceBatteryStatus; set => SetProperty(ref _deviceBatteryStatus, value); }

        private DeviceFirmwareStatusControlModel _deviceFirmwareStatus;
        public DeviceFirmwareStatusControlModel DeviceFirmwareStatus { get => _deviceFirmwareStatus; set => SetProperty(ref _deviceFirmwareStatus, value); }

        private DelegateCommand<InfoBoxModel> _openInfoBoxCommand;
        public DelegateCommand<InfoBoxModel> OpenInfoBoxCommand { get => _openInfoBoxCommand; set => SetProperty(ref _openInfoBoxCommand, value); }

        private DelegateCommand<SelectionBoxControlModel> _openSelectionBoxCommand;
        public DelegateCommand<SelectionBoxControlModel> OpenSelectionBoxCommand { get => _openSelectionBoxCommand; set => SetProperty(ref _openSelectionBoxCommand, value); }

        private DelegateCommand<Altevex.Controls.Molecules.ISettingsFlyoutControlModel> _openSettingsBoxCommand;
        public DelegateCommand<Altevex.Controls.Molecules.ISettingsFlyoutControlModel> OpenSettingsBoxCommand { get => _openSettingsBoxCommand; set => SetProperty(ref _openSettingsBoxCommand, value); }

        private DelegateCommand _openWindowsSettingsCommand;
        public DelegateCommand OpenWindowsSettingsCommand { get => _openWindowsSettingsCommand; set => SetProperty(ref _openWindowsSettingsCommand, value); }

        private DelegateCommand _openResetSettingsCommand;
        public DelegateCommand OpenResetSettingsCommand { get => _openResetSettingsCommand; set => SetProperty(ref _openResetSettingsCommand, value); }

        private DelegateCommand _closeSelectionBoxCommand;
        public DelegateCommand CloseSelectionBoxCommand { get => _closeSelectionBoxCommand; set => SetProperty(ref _closeSelectionBoxCommand, value); }

        private DelegateCommand _closeSettingsBoxCommand;
        public DelegateCommand CloseSettingsBoxCommand { get => _closeSettingsBoxCommand; set => SetProperty(ref _closeSettingsBoxCommand, value); }
        /// <summary>
        /// Registered buttons, in registration order; the state-exclusion logic and the reset loop
        /// walk this list.
        /// </summary>
        protected List<ISettingStateAwareModel> _configurationButtons = new List<ISettingStateAwareModel>();

        /// <summary>
        /// The config must not be null, since Name and BatteryStatus are read directly. The
        /// firmware model receives the whole config rather than a single field.
        /// </summary>
        public SettingContainerControlModel(DeviceConfigurationUiModel config)
        {
            DeviceInformation = new DeviceInformationControlModel(config.Name);
            DeviceFirmwareStatus = new DeviceFirmwareStatusControlModel(config);
            DeviceBatteryStatus = new DeviceBatteryStatusControlModel(config.BatteryStatus);
            OpenWindowsSettingsCommand = new DelegateCommand(OpenWindowsSettings);
        }

        protected virtual void OpenWindowsSettings()
        {
            // Launches explorer with the ms-settings URI for the connected-devices page, so
            // Windows opens its own Settings app there instead of a folder window.
            System.Diagnostics.Process.Start("explorer", "/e, ms-settings:connecteddevices");
        }

        protected virtual void AddStateAwareConfigurationButton(ISettingStateAwareModel button)
        {
            // A button already in the list is skipped, so registering it twice neither duplicates
            // it nor rewires its callback.
            if (!_configurationButtons.Contains(button))
            {
                _configurationButtons.Add(button);
                // This assignment replaces any callback the button already had with one that
                // routes its state changes to this container.
                button.OnSettingStateChanged = new DelegateCommand<ISettingStateAwareModel>((item) => OnSettingModelStateChanged(item));
            }
        }

        /// <summary>
        /// Only a change to Active acts. For example, with A Active, B Active and C
        /// NeedsChangeToWrite, when A reports Active, B becomes Idle, C keeps its pending write,
        /// and A is untouched.
        /// </summary>
        protected virtual void OnSettingModelStateChanged(ISettingStateAwareModel item)
        {
            if (item.State == SettingState.Active)
            {
                _configurationButtons.ForEach(button =>
                {
                    if (button != item && button.State != SettingState.NeedsChangeToWrite)
                    {
                        button.State = SettingState.Idle;
                    }
                });
            }
        }

        public virtual void CloseFlyoutsAndIdleButtons()
        {
            // The null-conditional calls keep this safe when the close commands were never
            // assigned.
            CloseSelectionBoxCommand?.Execute();
            CloseSettingsBoxCommand?.Execute();

            foreach (var button in _configurationButtons)
            {
                // Unlike OnSettingModelStateChanged, this idles every button, including those in
                // NeedsChangeToWrite.
                button.State = SettingState.Idle;
                button.ValuePickerState = ValuePickerControlState.ActiveFocus;
            }
        }
    }
}
