/*
 * Three interaction states for a hex input control: idle, hover and active.
 */
namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    public enum HexInputControlInteractionState
    {
        Idle,
        Hover,
        Active
    }
}
