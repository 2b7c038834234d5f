/*
 * Placeholder assignment with fixed values: type Unknown, label equal to FunctionName, and Code
 * int.MaxValue (0x7FFFFFFF), whose top byte 0x7F matches none of the configurator's code classes.
 */
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models
{
    public sealed class NoAssignment: IKeyAssignment
    {
        public string GroupName => "No Group";

        public string FunctionName => "N/A";

        public string Label => FunctionName;

        public int IconCode => 0xe912;

        public KeyAssignmentType Type => KeyAssignmentType.Unknown;

        public DeviceFamily SupportedDevices => DeviceFamily.HeadphonesMouseAndKeyboard;

        public int Code => int.MaxValue;
    }

}
