using System;

namespace Altevex.WPF.WpfApplication.UiEvents.SettingChangedEvents
{
    /// <summary>
    /// The device and the DPI level it switched to.
    /// </summary>
    public class DpiLevelChangedUiEventParameters
    {
        public DpiLevelChangedUiEventParameters(Guid deviceId, int level)
        {
            DeviceId = deviceId;
            Level = level;
        }

        public Guid DeviceId { get; }

        public int Level { get; }
    }
}
