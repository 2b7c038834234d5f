/*
 * Five battery states: unknown, charging, and three charge levels from low to high.
 */
namespace Altevex.WPF.Device.Stage.Controls
{
    public enum BatteryChargeState
    {
        Unknown,
        Charging,
        Low,
        Medium,
        High,
    }
}
