/*
 * Turns a BatteryStatus into bindings for a battery widget: a fill-mask geometry scaled to the
 * remaining capacity, a charge band, and visibility flags for the whole control, the bar and the
 * icon. Setting BatteryStatus or either threshold recomputes ChargeState, and the ChargeState
 * setter shows the control for any known state and hides it for Unknown. The two threshold setters
 * adjust each other so the low threshold ends below the power-saving one.
 */
using Altevex.SharedCore.Entities.DeviceState;
using Prism.Mvvm;
using System;
using System.Windows;
using System.Windows.Media;

namespace Altevex.WPF.Device.Stage.Controls
{
    public class BatteryControlModel : BindableBase
    {
        private BatteryStatus _batteryStatus;
        public BatteryStatus BatteryStatus
        {
            get => _batteryStatus;
            set
            {
                SetProperty(ref _batteryStatus, value);
                // A null status keeps the previous mask and only drives ChargeState to Unknown.
                if (value is not null)
                {
                    var pathString = GetPathStringFromBatteryCapacity(value.RemainingCapacity);
                    MaskBinding = PathFigureCollection.Parse(pathString);
                }

                ChargeState = GetBatteryLevelFromStatus(value);
            }
        }

        private PathFigureCollection _maskBinding = new();
        public PathFigureCollection MaskBinding
        {
            get => _maskBinding;
            set => SetProperty(ref _maskBinding, value);
        }

        private BatteryDisplayType _displayType;
        public BatteryDisplayType DisplayType
        {
            get => _displayType;
            set
            {
                // The ControlVisibility chosen here holds only until the next ChargeState
                // assignment, which sets it again from the charge state.
                switch (value)
                {
                    case BatteryDisplayType.None:
                        ControlVisibility = Visibility.Hidden;
                        break;
                    case BatteryDisplayType.Bar:
                        ControlVisibility = Visibility.Visible;
                        BarVisibility = Visibility.Visible;
                        IconVisibility = Visibility.Hidden;
                        break;
                    case BatteryDisplayType.Icon:
                        ControlVisibility = Visibility.Visible;
                        BarVisibility = Visibility.Hidden;
                        IconVisibility = Visibility.Visible;
                        break;
                    default:
                        ControlVisibility = Visibility.Hidden;
                        IconVisibility = Visibility.Hidden;
                        break;
                }

                SetProperty(ref _displayType, value);
            }
        }


        private int _powerSavingThreshhold = 49;
        public int PowerSavingThreshhold
        {
            get => _powerSavingThreshhold;
            set
            {
                // Out-of-range input falls back to 50, while the check below still compares the
                // raw value; for example, setting 10 while the low threshold is 15 lowers the low
                // threshold to 9.
                if (value > 100 || value < 1)
                {
                    _powerSavingThreshhold = 50;
                }
                else
                {
                    _powerSavingThreshhold = value;
                }


                if (value <= LowBatteryThreshhold)
                {
                    LowBatteryThreshhold = value - 1;
                }

                ChargeState = GetBatteryLevelFromStatus(BatteryStatus);
            }
        }

        private int _lowBatteryThreshhold = 15;
        public int LowBatteryThreshhold
        {
            get => _lowBatteryThreshhold;
            set
            {
                if (value > 100 || value < 0)
                {
                    _lowBatteryThreshhold = 15;
                }
                else
                {
                    _lowBatteryThreshhold = value;
                }

                // Re-enters this setter with one below the power-saving value, so with a
                // power-saving value of 49 an input of 60 ends up stored as 48. The second pass
                // stops because 48 is below 49.
                if (value >= PowerSavingThreshhold)
                {
                    LowBatteryThreshhold = PowerSavingThreshhold - 1;
                }

                ChargeState = GetBatteryLevelFromStatus(BatteryStatus);
            }
        }

        private Visibility _controlVisibility;
        public Visibility ControlVisibility
        {
            get => _controlVisibility;
            set => SetProperty(ref _controlVisibility, value);
        }

        /// <summary>
        /// Visibility's default is Visible, so until DisplayType is set the bar shows and the icon
        /// is hidden.
        /// </summary>
        private Visibility _iconVisibility = Visibility.Hidden;
        private Visibility _barVisibility;
        public Visibility BarVisibility
        {
            get => _barVisibility;
            set => SetProperty(ref _barVisibility, value);
        }

        public Visibility IconVisibility
        {
            get => _iconVisibility;
            set => SetProperty(ref _iconVisibility, value);
        }

        private BatteryChargeState _chargeState;
        public BatteryChargeState ChargeState
        {
            get => _chargeState;
            set
            {
                SetProperty(ref _chargeState, value);
                ControlVisibility = value == BatteryChargeState.Unknown ? Visibility.Hidden : Visibility.Visible;
            }
        }

        private BatteryChargeState GetBatteryLevelFromStatus(BatteryStatus status)
        {
            if (status is null)
            {
                return BatteryChargeState.Unknown;
            }

            // Charging takes precedence over any capacity band.
            if (status.State is BatteryState.Charging)
            {
                return BatteryChargeState.Charging;
            }

            // With the defaults 49 and 15, a capacity of 50 gives High, 49 and 16 give Medium, and
            // 15 and 0 give Low. Values above 100 or below 0 fall through to Unknown.
            var bat = status.RemainingCapacity;
            if (bat > PowerSavingThreshhold && bat <= 100)
            {
                return BatteryChargeState.High;
            }

            if (bat > LowBatteryThreshhold && bat <= PowerSavingThreshhold)
            {
                return BatteryChargeState.Medium;
            }

            if (bat >= 0 && bat <= LowBatteryThreshhold)
            {
                return BatteryChargeState.Low;
            }

            return BatteryChargeState.Unknown;
        }

        private string GetPathStringFromBatteryCapacity(double cap)
        {
            // Maps capacity 0–100 to a width of 0–20 with a 4-unit slant on the top edge. For 73,
            // 14.6 rounds to 15, so the path runs M19,0 L15,8 L0,8 L0,0 L19,0 Z. Math.Round rounds
            // halves to even, so 62.5 gives 12.
            var rounded = Convert.ToInt32(Math.Round(cap / 5));
            var cont = rounded + 4;
            return $"M{cont},0 L{rounded},8 L0,8 L0,0 L{cont},0 Z";
        }
    }
}
