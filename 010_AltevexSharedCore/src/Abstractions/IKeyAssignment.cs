using Altevex.SharedCore.Entities;

namespace Altevex.SharedCore.Abstractions
{
    public interface IKeyAssignment
    {
        /// <summary>
        /// Default interface member; implementers inherit it unless they supply their own.
        /// </summary>
        public bool IsRemap => Type == KeyAssignmentType.Remap;
        public string GroupName { get; }
        public string FunctionName { get; }
        public KeyAssignmentType Type { get; }
        /// <summary>
        /// A flags value; an assignment may support several device families at once.
        /// </summary>
        public DeviceFamily SupportedDevices { get; }

        public int IconCode { get; }

        public string Label { get; }
    }

    public enum KeyAssignmentType
    {
        Remap,
        Hotkey,
        SimplePreset,
        Shortcut,
        SoftwareDriven,
        Macro,
        /// <summary>
        /// Marks a button with no assignment.
        /// </summary>
        NoAssignment
    }
}
