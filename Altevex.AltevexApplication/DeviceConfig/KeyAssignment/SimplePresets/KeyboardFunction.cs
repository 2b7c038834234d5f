/*
 * Defines keyboard-key presets with base value 0x0C, group "Keyboard Keys" and a fixed icon; on
 * mice, the configurator writes these as shortcuts.
 */
using Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.KeyAssignment.SimplePresets;

public class KeyboardFunction : SimplePreset
{
    public KeyboardFunction(int id, string functionName) : base(id, 0x0C, "Keyboard Keys", functionName, 0xE912){}

    public override DeviceFamily SupportedDevices => DeviceFamily.Mouse | DeviceFamily.Keyboard | DeviceFamily.Headset;
}
