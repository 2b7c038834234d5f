/*
 * SignalR message for a profile switch on a device. ProfileId and ProfileSlot are both nullable,
 * so a message may carry a profile Guid, a slot number, both or neither; IsHardwareProfileSwitch
 * flags whether the switch is a hardware one.
 */
using System;

namespace Altevex.SharedCore.Abstractions.SignalR
{
    public class ProfileChangeSignalRMessage
    {
        // Parameterless constructor added to not break SignalR serialization/deserialization
        private ProfileChangeSignalRMessage() { }

        public ProfileChangeSignalRMessage(string pid, Guid? profileId, int? profileSlot, bool isHardwareProfileSwitch)
        {
            Pid = pid;
            ProfileId = profileId;
            ProfileSlot = profileSlot;
            IsHardwareProfileSwitch = isHardwareProfileSwitch;
        }

        public string Pid { get; set; }
        public Guid? ProfileId { get; set; }
        public int? ProfileSlot { get; set; }
        public bool IsHardwareProfileSwitch { get; set; }
    }
}
