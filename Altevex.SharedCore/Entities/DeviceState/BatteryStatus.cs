namespace Altevex.SharedCore.Entities.DeviceState
{
    /// <summary>
    /// Remaining battery capacity in percent and the charging state. Unknown and NoBattery give a
    /// new instance on each read, so changing one does not change the next.
    /// </summary>
    public class BatteryStatus
    {
        public BatteryStatus()
        {
        }

        public BatteryStatus(int remainingCapacity, BatteryState state)
        {
            RemainingCapacity = remainingCapacity;
            State = state;
        }

        public static BatteryStatus Unknown => new BatteryStatus(0, BatteryState.Unknown);

        public static BatteryStatus NoBattery => new BatteryStatus(0, BatteryState.NoBattery);

        public int RemainingCapacity { get; set; }

        /// <summary>
        /// Reads and writes State: true is Charging, false is Discharging. Declared before State,
        /// so when both are read back from JSON the State value is the one kept.
        /// </summary>
        public bool IsCharging
        {
            get => State == BatteryState.Charging;
            set => State = value ? BatteryState.Charging : BatteryState.Discharging;
        }

        public BatteryState State { get; set; }
    }
}
