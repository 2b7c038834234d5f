/*
 * A keyboard-only preset in the keyboard-keys group; unlike its sibling presets it takes no icon
 * argument and always uses the keyboard icon code.
 */
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.SimplePresets
{
    public class KeyboardFunction : SimplePreset
    {
        public KeyboardFunction(int id, string functionName) : base(id, (int)EasySwitchKeyGroupId.KeyboardKeys, "Keyboard Keys", functionName, (int)IconCodes.Keyboard)
        {
        }

        public override DeviceFamily SupportedDevices => DeviceFamily.Keyboard;
    }
}
