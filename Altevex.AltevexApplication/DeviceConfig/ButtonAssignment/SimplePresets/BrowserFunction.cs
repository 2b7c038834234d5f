/*
 * A keyboard-only preset that files the caller's function under the Multimedia key group with the
 * category label "Browser"; MultimediaFunction uses the same group, so only the label separates
 * them.
 */
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.SimplePresets
{
    public class BrowserFunction : SimplePreset
    {
        public BrowserFunction(int id, string functionName, int iconCode) : base(id, (int)EasySwitchKeyGroupId.Multimedia, "Browser", functionName, iconCode)
        {
        }
        
        public override DeviceFamily SupportedDevices => DeviceFamily.Keyboard;
    }
}
