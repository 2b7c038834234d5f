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
        NoBattery = 3
    }
}
