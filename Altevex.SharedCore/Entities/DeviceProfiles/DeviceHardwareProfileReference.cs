/*
 * Describes one hardware profile slot by its number and whether it is the active one; both values
 * are fixed.
 */
namespace Altevex.SharedCore.Entities.DeviceProfiles
{
    public class DeviceHardwareProfileReference
    {
        public DeviceHardwareProfileReference(int slotNumber, bool isActive)
        {
            SlotNumber = slotNumber;
            IsActive = isActive;
        }

        public int SlotNumber { get; }
        public bool IsActive { get; }
    }
}
