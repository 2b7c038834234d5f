/*
 * Describes a queued edit to a device profile: the device PID, the action to run on the loaded
 * profile, and optionally the id of a specific profile to edit instead of the active one.
 */
using System;

namespace Altevex.BackgroundProcess.DeviceProfiles.Models
{
    public class DeviceProfileChange
    {
        public DeviceProfileChange(string pid, Action<DeviceProfile> changeAction)
        {
            Pid = pid;
            ChangeAction = changeAction;
        }

        public DeviceProfileChange(string pid, Guid profileId, Action<DeviceProfile> changeAction) : this(pid, changeAction)
        {
            OptionalProfileId = profileId;
        }

        public string Pid { get; }

        public Action<DeviceProfile> ChangeAction { get; }

        public Guid? OptionalProfileId { get; }
    }
}
