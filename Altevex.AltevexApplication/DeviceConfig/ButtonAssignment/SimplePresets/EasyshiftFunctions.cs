/*
 * A mouse-only preset that puts the caller's function name and icon into the Easyshift key group,
 * with the category label "Easy Shift".
 */
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.SimplePresets
{
    public class EasyshiftFunctions : SimplePreset
    {
        public EasyshiftFunctions(int id, string functionName, int iconCode) : base(id, (int)EasySwitchKeyGroupId.Easyshift, "Easy Shift", functionName, iconCode)
        {
        }
        
        public override DeviceFamily SupportedDevices => DeviceFamily.Mouse;
    }
}
