/*
 * A mouse-only preset that puts the caller's function name and icon into the ProfileSwitch key
 * group, with the category label "Profile".
 */
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.SimplePresets
{
    public class ProfileFunction : SimplePreset
    {
        public ProfileFunction(int id, string functionName, int iconCode) : base(id, (int)EasySwitchKeyGroupId.ProfileSwitch, "Profile", functionName, iconCode)
        {
        }
        
        public override DeviceFamily SupportedDevices => DeviceFamily.Mouse;
    }
}
