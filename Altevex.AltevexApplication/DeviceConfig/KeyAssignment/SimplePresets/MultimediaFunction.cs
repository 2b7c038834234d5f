/*
 * Defines multimedia presets, which share base value 0x03 with BrowserFunction but use group
 * "Multimedia", supported on mice, keyboards and headsets.
 */
using Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.KeyAssignment.SimplePresets;

public class MultimediaFunction : SimplePreset
{

    public MultimediaFunction(int id, string functionName, int iconCode) : base(id, 0x03, "Multimedia", functionName, iconCode) { }

    public override DeviceFamily SupportedDevices => DeviceFamily.Mouse | DeviceFamily.Keyboard | DeviceFamily.Headset;
}
