/*
 * Defines mouse-key presets built with base value 1 and group "Mouse Keys", which are supported
 * only on mice. The class also exposes a static PrimaryKeyCode constant.
 */
using Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.KeyAssignment.SimplePresets
{
    public class MouseFunction : SimplePreset
    {
        public MouseFunction(int id, string functionName, int iconFontCode) : base(id, 1, "Mouse Keys", functionName, iconFontCode)
        {
        }

        public override DeviceFamily SupportedDevices => DeviceFamily.Mouse;
        public static int PrimaryKeyCode => 0x01010000;
    }
}
