/*
 * Defines DPI presets, which are SimplePreset entries built with 0x02 and group "DPI" and are
 * supported only on mice.
 */
using Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.KeyAssignment.SimplePresets;

public class DpiFunction:SimplePreset
{
    public DpiFunction(int id, string functionName, int iconCode) : base(id, 0x02, "DPI", functionName, iconCode) { }

    public override DeviceFamily SupportedDevices => DeviceFamily.Mouse;
}
