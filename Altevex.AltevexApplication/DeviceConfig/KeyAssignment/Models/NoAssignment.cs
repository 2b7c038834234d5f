/*
 * Defines the placeholder assignment of type NoAssignment, which supports all device families;
 * Label reuses FunctionName, so both show "N/A" under group "No Group".
 */
using Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.KeyAssignment.Models
{
    public sealed class NoAssignment : IKeyAssignment
    {
        public string GroupName => "No Group";
        public string FunctionName => "N/A";
        public string Label => FunctionName;
        public int IconCode => 0xE912;
        public KeyAssignmentType Type => KeyAssignmentType.NoAssignment;
        public DeviceFamily SupportedDevices => DeviceFamily.All;
    }
}
