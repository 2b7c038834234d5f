/*
 * Writes button assignments into a device's firmware and reads them back, getting metadata and a
 * firmware channel by pid from the connection handler. On writes, the top byte of the 32-bit
 * function code selects the path: shortcut, macro, keyboard remap, or plain key data. For a macro,
 * the body is loaded from the repository using the GUID in the extra argument. Reads fetch all key
 * data per layer and rebuild assignments from the non-zero values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.KeyAssignment.Abstractions;
using Altevex.BackgroundProcess.KeyAssignment.Macros;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.BackgroundProcess.KeyAssignment.Services
{
    public class HardwareAssignmentHandler : IHardwareAssignmentHandler, IKeyAssignmentConfigurator
    {
        /// <summary>
        /// These are values of the function code's most significant byte, and they select the
        /// firmware call in SetAssignment.
        /// </summary>
        private const byte ShortcutType = 6;
        private const byte MacroType = 7;
        private const byte RemapType = 12;
        private const string MagmaKeyboardPid = "3124";

        private readonly IDeviceConnectionHandler _connectionHandler;
        private readonly IMacroRepository _macroRepository;
        private readonly ILogger<HardwareAssignmentHandler> _logger;

        public HardwareAssignmentHandler(IDeviceConnectionHandler connectionHandler, IMacroRepository macroRepository,
            ILogger<HardwareAssignmentHandler> logger)
        {
            _connectionHandler = connectionHandler;
            _macroRepository = macroRepository;
            _logger = logger;
        }

        public async Task SetAssignment(string pid, FunctionAssignment functionAssignment)
        {
            var metadata = await _connectionHandler.GetMetadataForDevicePid(pid);
            var fwComm = await _connectionHandler.GetFirmwareCommunicationForDevicePid(pid, metadata);

            // BitConverter uses machine byte order, and on little-endian hosts index 3 is the most
            // significant byte. For example, a code of 0x06021A00 gives type 6, and the bytes 0x02
            // and 0x1A are passed to SetShortCut.
            var codeAsByteArray = BitConverter.GetBytes(functionAssignment.Function.FunctionCode);
            var functionType = codeAsByteArray[3];
            var keyNo = (byte) functionAssignment.ButtonId;
            var layer = (ButtonLayers) functionAssignment.Layer;
            if (functionType == ShortcutType) // is a keyboard shortcut assignment
            {
                bool success = await fwComm.SetShortCut(keyNo, layer, codeAsByteArray[2], codeAsByteArray[1]);
                if (!success)
                {
                    _logger.LogWarning($"Trying to set shortcut to button {functionAssignment.ButtonId} failed");
                }
            }
            else if (functionType == MacroType) // is a Macro assignment
            {
                if (functionAssignment.Function.AdditionalFunctionArgument == null)
                {
                    _logger.LogWarning("macro id not available");
                }
                else if (functionAssignment.Function.AdditionalFunctionArgument.Length < 32)
                {
                    _logger.LogWarning($"{functionAssignment.Function.AdditionalFunctionArgument} not correct macro id");
                }
                else
                {
                    var macroId = new Guid(functionAssignment.Function.AdditionalFunctionArgument);
                    var macroDto = await _macroRepository.GetMacroById(macroId);
                    var macro = new Macro(macroDto);
                    // Bytes 2 and 1 of the code are passed as in the shortcut path. They are
                    // followed by the macro's name, loop count, action count, a constant 1, and
                    // the encoded action bytes.
                    await fwComm.SetMacro(keyNo, layer, codeAsByteArray[2], codeAsByteArray[1], macro.FunctionName,
                        macro.LoopCount, (ushort) macro.LoopActions.Count(), 1, macro.CreateByteData());
                }
            }
            else if (metadata.Resource.DeviceFamily == DeviceFamily.Keyboard && functionType == RemapType)
            {
                // A remap applies only to keyboard-family devices. The character's code is written
                // through the shortcut call with a zero first byte.
                var keyboardCharacter = KeyboardCharacters.GetByAssignmentCode(functionAssignment.Function.FunctionCode);
                var success = await fwComm.SetShortCut(keyNo, layer, 0, keyboardCharacter.Code);
                if (!success)
                {
                    _logger.LogWarning($"Trying to set shortcut to button {functionAssignment.ButtonId} failed");
                }
            }
            else
            {
                // Any other type, including a remap code on a non-keyboard device, sends the full
                // 32-bit code as key data.
                var success = await fwComm.SetKeyData(keyNo, functionAssignment.Function.FunctionCode, layer);
                if (!success)
                {
                    _logger.LogWarning($"Trying to set keydata to button {functionAssignment.ButtonId} failed");
                }
            }
        }

        public async Task<IEnumerable<FunctionAssignment>> GetKeyAssignments(string pid)
        {
            var fwComm = await _connectionHandler.GetFirmwareCommunicationForDevicePid(pid, null);

            var metadata = await _connectionHandler.GetMetadataForDevicePid(pid);

            var assignmentList = new List<FunctionAssignment>();

            if (metadata.Resource != null && metadata.Resource.DeviceFamily == DeviceFamily.Keyboard)
            {
                var normallayer = new List<FunctionAssignment>();
                var shiftlayer = new List<FunctionAssignment>();
                // Keyboard buttons are read as half of the resource's button count per layer, for
                // the normal and shift layers only.
                int halfCount = metadata.Resource.Buttons.Count / 2;

                GetAllKeyAssignment(fwComm, halfCount, ButtonLayers.Normal, normallayer);
                GetAllKeyAssignment(fwComm, halfCount, ButtonLayers.Shift, shiftlayer);

                // Union drops assignments that compare equal under FunctionAssignment's equality.
                return normallayer.Union(shiftlayer);
            }

            // This pid check is reached only when the device is not reported as a keyboard family.
            // For that pid it reads four layers of 123 keys into one list; any other such device
            // returns an empty list.
            if (pid == MagmaKeyboardPid)
            {
                GetAllKeyAssignment(fwComm, 123, ButtonLayers.Normal, assignmentList);
                GetAllKeyAssignment(fwComm, 123, ButtonLayers.Shift, assignmentList);
                GetAllKeyAssignment(fwComm, 123, ButtonLayers.Extended, assignmentList);
                GetAllKeyAssignment(fwComm, 123, ButtonLayers.ExtendedShift, assignmentList);
            }

            return assignmentList;
        }

        private void GetAllKeyAssignment(IFirmwareCommunication fwComm, int iCount, ButtonLayers layer,
            List<FunctionAssignment> keyList)
        {
            // Slot i of the firmware's array is button i. A zero value means the button has no
            // assignment and is skipped.
            int[] assignmentValue = fwComm.GetAllKeyData(layer, iCount);
            for (int i = 0; i < iCount; i++)
            {
                if (assignmentValue[i] != 0)
                {
                    var functionAssignment =
                        new FunctionAssignment(i, layer, new AssignmentFunction(assignmentValue[i], null));
                    // Shifting right by 24 isolates the top byte, as in SetAssignment. For a
                    // macro, the firmware is queried and only the macro's name is kept, stored as
                    // the additional argument.
                    if (functionAssignment.Function.FunctionCode >> 24 == MacroType)
                    {
                        byte nKeyIndex = (byte) functionAssignment.ButtonId;
                        fwComm.GetMacro(nKeyIndex, layer, out var iFunctionType, out var iGroupId, out var functionName,
                            out var nLoopCount, out var nCount, out var bReserved, out var reserved);
                        functionAssignment = new FunctionAssignment(i, layer,
                            new AssignmentFunction(assignmentValue[i], functionName));
                    }

                    keyList.Add(functionAssignment);
                }
            }
        }
    }
}
