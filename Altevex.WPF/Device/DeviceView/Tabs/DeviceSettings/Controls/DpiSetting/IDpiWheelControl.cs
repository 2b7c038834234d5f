using System.Windows.Media;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.DpiSetting
{
    /// <summary>
    /// The dial view, which hands out the rotate transform the wheel model animates.
    /// </summary>
    public interface IDpiWheelControl
    {
        RotateTransform DpiWheelRotateTransform();
    }
}
