namespace Altevex.SharedCore.Entities.DeviceState
{
    public enum BatteryState
    {
        /// <summary>
        /// Unknown is 0, so a default value means the state has not been read.
        /// </summary>
        Unknown = 0,
        Discharging = 1,
        Charging = 2,
        NoBattery = 3,
        /// <summary>
        /// Powered by the cable with no battery reading to show. Hidden means the battery is not
        /// shown at all.
        /// </summary>
        PluggedIn = 4,
        Hidden = 5,
        /// <summary>
        /// Other names for the states above: NotCharging is Discharging, Invalid is Unknown, and
        /// Aux and Wired are the wired devices without a battery.
        /// </summary>
        NotCharging = Discharging,
        Invalid = Unknown,
        Aux = NoBattery,
        Wired = NoBattery
    }
}
