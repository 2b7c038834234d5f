/*
 * Fallback IKeyAssignment whose every member returns a constant: all text properties read
 * "Unknown", it fits any device family, and its Code is int.MaxValue.
 */
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions
{
    public class UnknownKeyAssignment : IKeyAssignment
    {
        public string GroupName => "Unknown";

        public string FunctionName => "Unknown";

        public KeyAssignmentType Type => KeyAssignmentType.DmmUnknown;

        public DeviceFamily SupportedDevices => DeviceFamily.Any;

        // Icon
        public int IconCode => 0xE912;

        public string Label => "Unknown";

        public int Code => int.MaxValue;
    }
}
