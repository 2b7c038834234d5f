/*
 * A mouse-key preset whose supported device families default to mouse; one constructor widens
 * these families and another substitutes a different group id.
 */
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.SimplePresets
{
    public class MouseFunction : SimplePreset
    {
        private readonly DeviceFamily _supportedDevices = DeviceFamily.Mouse;

        public MouseFunction(int id, string functionName, int iconFontCode) : base(id, (int)EasySwitchKeyGroupId.MouseKeys, "Mouse Keys", functionName, iconFontCode)
        {
        }

        /// <summary>
        /// A mouse key preset that is also offered for other device families, e.g. Mouse | Keyboard.
        /// </summary>
        public MouseFunction(int id, DeviceFamily supportedDevices, string functionName, int iconFontCode) : this(id, functionName, iconFontCode)
        {
            // Chaining through this() runs the field initializer first, so this assignment
            // replaces the Mouse default.
            _supportedDevices = supportedDevices;
        }

        /// <summary>
        /// Keeps the "Mouse Keys" label and the Mouse default, but files the preset under the
        /// caller's group id.
        /// </summary>
        public MouseFunction(int id, int groupId, string functionName, int iconFontCode) : base(id, groupId, "Mouse Keys", functionName, iconFontCode)
        {
        }


        public override DeviceFamily SupportedDevices => _supportedDevices;

        public static int PrimaryKeyCode { get { return 0x01010000; } }
    }
}
