using System;
using System.Collections.Generic;
using Altevex.SharedCore.IPC.DTO.Results;

namespace Altevex.SharedCore.Entities.KeyAssignment
{
    /// <summary>
    /// A stored macro as a key assignment. Only the loop actions are sent to the device.
    /// </summary>
    public class Macro : IMacro
    {
        /// <summary>
        /// Function type byte of a macro in a function code.
        /// </summary>
        private const byte MacroType = 7;

        /// <summary>
        /// Bytes per action in CreateByteData.
        /// </summary>
        private const int BytesPerAction = 6;

        public Macro()
        {
        }

        public Macro(MacroDto macroDto)
        {
            MacroId = macroDto.MacroId;
            GroupName = macroDto.GroupName;
            FunctionName = macroDto.FunctionName;
            LoopType = macroDto.LoopType;
            LoopCount = macroDto.LoopCount;
            LoopActions = macroDto.LoopActions;
        }

        public Guid MacroId { get; set; }

        public string GroupName { get; set; }

        public string FunctionName { get; set; }

        public string Label => FunctionName;

        public int IconCode => 0;

        public KeyAssignmentType Type => KeyAssignmentType.Macro;

        public DeviceFamily SupportedDevices => DeviceFamily.Mouse | DeviceFamily.Keyboard;

        /// <summary>
        /// The macro type byte on top, then the loop type and the activation type, the two bytes
        /// the firmware's SetMacro takes as macroType and activate.
        /// </summary>
        public int Code => (MacroType << 24) | ((byte)LoopType << 16) | ((byte)ActivationType << 8);

        public LoopType LoopType { get; set; }

        public ActivationType ActivationType { get; set; }

        public UInt16 LoopCount { get; set; }

        public List<MacroKey> StartActions { get; set; } = new List<MacroKey>();

        public List<MacroKey> LoopActions { get; set; } = new List<MacroKey>();

        public List<MacroKey> EndActions { get; set; } = new List<MacroKey>();

        /// <summary>
        /// Six bytes per loop action, in order: the action type (1 key down, 2 key up), the key's
        /// HID code, then the delay as a 32-bit little-endian number. The code gives no other
        /// layout, so this is the plain one; the action count is passed separately as keyInfoCount.
        /// </summary>
        public byte[] CreateByteData()
        {
            var data = new byte[LoopActions.Count * BytesPerAction];
            for (int i = 0; i < LoopActions.Count; i++)
            {
                var action = LoopActions[i];
                var offset = i * BytesPerAction;
                data[offset] = (byte)action.ActionType;
                data[offset + 1] = action.Key?.Code ?? 0;
                data[offset + 2] = (byte)action.Delay;
                data[offset + 3] = (byte)(action.Delay >> 8);
                data[offset + 4] = (byte)(action.Delay >> 16);
                data[offset + 5] = (byte)(action.Delay >> 24);
            }

            return data;
        }
    }
}
