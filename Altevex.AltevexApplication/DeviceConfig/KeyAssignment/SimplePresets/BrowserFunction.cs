/*
 * Defines browser presets, which pass 0x03 to the SimplePreset base as MultimediaFunction does but
 * use group "Browser", for mice, keyboards and headsets.
 */
using Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.KeyAssignment.SimplePresets;

public class BrowserFunction : SimplePreset
{

    public BrowserFunction(int id, string functionName, int iconCode) : base(id, 0x03, "Browser", functionName, iconCode) { }

    public override DeviceFamily SupportedDevices => DeviceFamily.Mouse | DeviceFamily.Keyboard | DeviceFamily.Headset;
}
