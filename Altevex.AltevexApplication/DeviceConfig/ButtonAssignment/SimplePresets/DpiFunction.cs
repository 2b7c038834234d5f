/*
 * A mouse-only preset that puts the caller's function name and icon into the Dpi key group, with
 * the category label "DPI".
 */
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.SimplePresets
{
    public class DpiFunction : SimplePreset
    {
        public DpiFunction(int id, string functionName, int iconCode) : base(id, (int) EasySwitchKeyGroupId.Dpi, "DPI", functionName, iconCode)
        {
        }
        
        public override DeviceFamily SupportedDevices => DeviceFamily.Mouse;
    }
}
