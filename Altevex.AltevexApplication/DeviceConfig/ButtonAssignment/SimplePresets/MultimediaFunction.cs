/*
 * A keyboard-only preset in the Multimedia key group with the label "Multimedia"; it shares that
 * group with BrowserFunction.
 */
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.SimplePresets
{
    public class MultimediaFunction : SimplePreset
    {
        public MultimediaFunction(int id, string functionName, int iconCode) : base(id, (int)EasySwitchKeyGroupId.Multimedia, "Multimedia", functionName, iconCode)
        {
        }
        
        public override DeviceFamily SupportedDevices => DeviceFamily.Keyboard;
    }
}
