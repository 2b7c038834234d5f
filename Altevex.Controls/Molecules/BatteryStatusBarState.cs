/*
 * States a battery status bar can show: Good, Low or Charging.
 */
namespace Altevex.Controls.Molecules
{
    public enum BatteryStatusBarState
    {
        Good,
        Low,
        Charging
    }
}
