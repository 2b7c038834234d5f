/*
 * Maps a BatteryStatus onto bindable display state: whether the indicator is enabled, whether it
 * shows charging, and a charge level with a percent text. The constructor copies the status once,
 * and each setter notifies bound views through Prism's SetProperty.
 */
using Altevex.SharedCore.Entities.DeviceState;
using Prism.Mvvm;
using System;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls
{
    public class DeviceBatteryStatusControlModel : BindableBase
    {
        private bool _isCharging;
		private bool _isEnabled;
        private int _batteryChargeValue;

        /// <summary>
        /// Built from an Invalid status, so IsEnabled is false and the charge is 0.
        /// </summary>
        public static DeviceBatteryStatusControlModel Invalid = new DeviceBatteryStatusControlModel(new BatteryStatus(0, BatteryState.Invalid));

        public DeviceBatteryStatusControlModel(BatteryStatus batteryStatus)
        {
            IsEnabled = batteryStatus.State != BatteryState.Invalid;
            BatteryChargeValue = batteryStatus.RemainingCapacity;
            IsCharging = batteryStatus.State == BatteryState.Charging;
        }

        public bool IsCharging
        {
            get => _isCharging;
            set => SetProperty(ref _isCharging, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public int BatteryChargeValue
        {
            get => _batteryChargeValue;
            set
            {
                // Out-of-range input is clamped: 130 is stored as 100, and -5 as 0.
                SetProperty(ref _batteryChargeValue, Math.Clamp(value, 0, 100));
                // BatteryCharge is computed from this value, so its change has to be raised here.
                RaisePropertyChanged(nameof(BatteryCharge));
            }
        }

        public string BatteryCharge => BatteryChargeStringFromValue(BatteryChargeValue);

        /// <summary>
        /// D2 pads to at least two digits: 5 becomes "05%", and 100 stays "100%".
        /// </summary>
        private string BatteryChargeStringFromValue(int charge) => charge.ToString("D2") + "%";
    }
}
