/*
 * Three battery display choices: none, a bar, or an icon.
 */
namespace Altevex.WPF.Device.Stage.Controls
{
    public enum BatteryDisplayType
    {
        None,
        Bar,
        Icon
    }
}
