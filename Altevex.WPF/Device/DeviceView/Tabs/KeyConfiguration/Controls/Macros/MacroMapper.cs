/*
 * Converts macros between the flat list of key actions used for IPC and the editor's groups of
 * records. Reading splits the actions into groups that close once every pressed key is released.
 * Delays inside a group become delay records, and the delay after a group becomes its group delay.
 * Writing walks the groups back into actions, pairing each key with the delay after it and falling
 * back to the group delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.SharedCore.IPC.DTO.Results;
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models;
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models.Enums;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros
{
    public class MacroMapper
    {
        /// <summary>
        /// Example: A down 10, A up 20, B down 30, B up 40 gives group one [A down, delay 10, A up]
        /// with group delay 20. Group two is [B down, delay 30, B up] with no group delay, since
        /// the last action's delay goes into no record. An empty action list gives one empty group.
        /// </summary>
        public static IEnumerable<MacroRecordGroup> MapMacro(MacroDto macroDto)
        {
            var macroRecordGroup = new MacroRecordGroup();
            var macroRecordGroups = new List<MacroRecordGroup> {macroRecordGroup};
            
            foreach (var keyAction in macroDto.LoopActions)
            {
                var delay =Convert.ToInt32(keyAction.Delay);
                var isKeyUp = keyAction.ActionType == KeyActionType.KeyUp;
                // A missing key is mapped as code 0.
                var keyMapping = KeyMapper.MapKey(keyAction.Key?.Code ?? 0);

                macroRecordGroup.MacroRecords.Add(new MacroRecord(keyMapping.Label, isKeyUp, keyMapping.Key,
                    keyMapping.IsIcon, keyMapping.IsModifier, RecordType.Key));


                var currentKeyUpKeys = macroRecordGroup.MacroRecords.Where(x => x.IsKeyUp && x.RecordType == RecordType.Key);
                var currentKeyDownKeys = macroRecordGroup.MacroRecords.Where(x => !x.IsKeyUp && x.RecordType == RecordType.Key);
 
                // Equal down and up counts mean all keys in the group are released, so this
                // action's delay becomes the gap before the next group.
                if (macroRecordGroup.MacroRecords.Any() && currentKeyDownKeys.Count() == currentKeyUpKeys.Count())
                {
                    // Compares positions so that no split happens after the final action, which
                    // would leave an empty trailing group.
                    if (macroDto.LoopActions.Count != macroDto.LoopActions.IndexOf(keyAction) + 1)
                    {
                        macroRecordGroup.GroupDelay = new MacroRecord(delay, 0, false, RecordType.Delay);
                        
                        macroRecordGroup = new MacroRecordGroup();
                        macroRecordGroups.Add(macroRecordGroup);
                    }
                }
                else
                {
                    macroRecordGroup.MacroRecords.Add(new MacroRecord(delay, 0, false, RecordType.Delay));
                }
            }

            return macroRecordGroups;
        }
        
        /// <summary>
        /// The example above maps back to A down 10, A up 20, B down 30, B up 0 with LoopCount 1.
        /// saveRealDelays picks RealDelay over StaticDelay, and Convert.ToUInt32 throws on a
        /// negative delay.
        /// </summary>
        public static MacroDto MapMacro(IEnumerable<MacroRecordGroup> macroRecordGroups, bool saveRealDelays = true)
        {
            var dto = new MacroDto
            {
                LoopActions = new List<MacroKey>()
            };

            foreach (var macroRecordGroup in macroRecordGroups)
            {
                var keyAction = new MacroKey();
                
                foreach (var macroRecord in macroRecordGroup.MacroRecords)
                {
                    // An action is flushed once it holds both a key and a nonzero delay, before
                    // the next record can overwrite it.
                    if (keyAction.Delay > 0 && keyAction.Key != null)
                    {
                        dto.LoopActions.Add(keyAction);
                        keyAction = new MacroKey();
                    }

                    if (macroRecord.RecordType == RecordType.Key)
                    {
                        keyAction.ActionType = macroRecord.IsKeyUp ? KeyActionType.KeyUp : KeyActionType.KeyDown;
                        keyAction.Key = KeyMapper.GetKeyboardCharacter(macroRecord.Key);
                    }
                    else
                    {
                        keyAction.Delay = Convert.ToUInt32(saveRealDelays ? macroRecord.RealDelay : macroRecord.StaticDelay);
                    }
                }

                // A pending action without a delay takes the group delay, or goes out with zero
                // when there is none; an action that already has a delay here is added as it is.
                if (keyAction.Delay == 0)
                {
                    if (macroRecordGroup.GroupDelay == null)
                    {
                        dto.LoopActions.Add(keyAction);
                    }
                    else
                    {
                        keyAction.Delay = Convert.ToUInt32(saveRealDelays ? macroRecordGroup.GroupDelay.RealDelay : macroRecordGroup.GroupDelay.StaticDelay);
                        dto.LoopActions.Add(keyAction);
                    }
                }
                else if (keyAction.Key != null)
                {
                    // Reached only when a delay is set; a pending delay with no key is not added.
                    dto.LoopActions.Add(keyAction);
                }
            }
            
            dto.LoopCount = 1;
            
            return dto;
        }
    }
}
