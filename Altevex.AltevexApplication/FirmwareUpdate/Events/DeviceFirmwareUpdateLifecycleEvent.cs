/*
 * Notification announcing that the firmware update for the device with the given primary PID has
 * reached a stage of its lifecycle.
 */
using MediatR;

namespace Altevex.AltevexApplication.FirmwareUpdate.Events
{
    public class DeviceFirmwareUpdateLifecycleEvent : INotification
    {
        public DeviceFirmwareUpdateLifecycleEvent(string primaryPid, FirmwareUpdateLifecycleStage lifecycleStage)
        {
            PrimaryPid = primaryPid;
            LifecycleStage = lifecycleStage;
        }

        public string PrimaryPid { get; }
        public FirmwareUpdateLifecycleStage LifecycleStage { get; }
    }
}
