/*
 * Carries the hardware profile slot number to switch to, fixed at construction.
 */
namespace Altevex.SharedCore.Entities.DeviceProfiles.Commands
{
    public class ChangeHardwareProfileCommand
    {
        public ChangeHardwareProfileCommand(int selectedProfileSlot)
        {
            SelectedProfileSlot = selectedProfileSlot;
        }

        public int SelectedProfileSlot { get; }
    }
}
