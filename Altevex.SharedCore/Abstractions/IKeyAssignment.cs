using Altevex.SharedCore.Entities;

namespace Altevex.SharedCore.Entities.KeyAssignment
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

        /// <summary>
        /// The function code sent to the firmware for this assignment: the type byte on top, e.g.
        /// 7 for a macro or 11 for a software function, then the assignment's own bytes.
        /// </summary>
        public int Code { get; }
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
        NoAssignment,
        /// <summary>
        /// A function code that matches none of the known assignments.
        /// </summary>
        DmmUnknown = 7,
        /// <summary>
        /// Names the button-assignment code uses for the kinds above: simple presets (keyboard
        /// keys included) are also Preset, Function and NormalKey, software functions are
        /// SoftwareFunction and an empty button is Unknown.
        /// </summary>
        Preset = SimplePreset,
        Function = SimplePreset,
        NormalKey = SimplePreset,
        SoftwareFunction = SoftwareDriven,
        Unknown = NoAssignment
    }
}
