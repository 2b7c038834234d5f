/*
 * Reads and writes a device's button assignments, each call first resolving the device's pid
 * string. Writes convert the assignment into a function assignment and hand it to the change
 * client. Reads ask the firmware for the button's raw int code, classify it by its top byte (and,
 * for shortcuts, its second byte), and map it back to an entry of the key assignment collection;
 * software functions are fetched from the change client instead. Headphone devices take only
 * software functions on write and are read in bulk through GetDeviceAssignments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.SimplePresets;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Services
{
    public class KeyAssignmentConfigurator : IKeyAssignmentConfigurator
    {
        private readonly IDeviceStateCollection _deviceStateCollections;
        private readonly IKeyAssignmentCollection _keyAssignmentCollection;
        private readonly IFunctionAssignmentConverter _assignmentConverter;
        private readonly IKeyAssignmentConfigurationChangeClient _keyAssignmentConfigurationChangeClient;

        public KeyAssignmentConfigurator(IDeviceStateCollection deviceStateCollections, IKeyAssignmentCollection keyAssignmentCollection, IFunctionAssignmentConverter assignmentConverter, IKeyAssignmentConfigurationChangeClient keyAssignmentConfigurationChangeClient)
        {
            _deviceStateCollections = deviceStateCollections;
            _keyAssignmentCollection = keyAssignmentCollection;
            _assignmentConverter = assignmentConverter;
            _keyAssignmentConfigurationChangeClient = keyAssignmentConfigurationChangeClient;
        }

        /// <summary>
        /// Headphones reject anything that is not a SoftwareFunction with ArgumentException, before
        /// any conversion; other families pass any assignment to the converter. The result is
        /// whatever the change client's Set reports.
        /// </summary>
        public async Task<bool> ChangeKeyAssignmentConfiguration(Guid deviceId, int keyNo, ButtonLayers layer, IKeyAssignment keyAssignment)
        {
            var pid = await _deviceStateCollections.GetPidStringFromDeviceId(deviceId);
            var device = _deviceStateCollections.GetDeviceMetadataByGuid(deviceId);

            /* Cannot set headset device specific codes */
            if (device.DeviceFamily == DeviceFamily.Headphones && !(keyAssignment is SoftwareFunction))
            {
                throw new ArgumentException("HeadsetDevices only take SoftwareFunctions");
            }

            var functionAssignment = _assignmentConverter.GetFunctionAssignmentFromKeyAssignment(keyNo, layer, keyAssignment);

            var set = await _keyAssignmentConfigurationChangeClient.Set(pid, functionAssignment);

            return set;
        }

        /// <summary>
        /// A branch whose search finds nothing returns null, since List.Find yields the default;
        /// only a missing software function gives a new NoAssignment instead.
        /// </summary>
        public async Task<IKeyAssignment> GetKeyAssignmentConfiguration(Guid deviceId, int keyNo, ButtonLayers layer)
        {
            var deviceIdString = await _deviceStateCollections.GetPidStringFromDeviceId(deviceId);

            var metadataByDevicePid = _deviceStateCollections.GetMetadataByDevicePid(deviceIdString);

            // Headphones are refused before any firmware call; their assignments live in the
            // change client and come back through GetDeviceAssignments.
            if (metadataByDevicePid.DeviceFamily == DeviceFamily.Headphones)
            {
                throw new InvalidOperationException("Call GetDeviceAssignments to retrieve headset assignments");
            }

            var firmware = await  _deviceStateCollections.GetFirmwareCommunicationForPid(deviceIdString);

            // The cast keeps only the low eight bits, so keyNo 256 reaches the firmware as 0 and
            // 257 as 1.
            var hidKey = (byte)keyNo;

            var code = await firmware.GetKeyData(hidKey, layer);

            // The masked-shortcut test must run before the plain shortcut test, because both
            // accept top byte 0x06; swapping them would send key-only codes to the shortcut search
            // instead of the normal-key search.
            if (CodeRepresentsKeyboardKeyMaskedAsShortcut(code))
            {
                // Example: 0x06002A00 has top byte 0x06 and second byte 0, so byte 0x2A is rebuilt
                // into a normal-key code and compared with each preset's Code; entries that are
                // not ISimplePreset give null and never match.
                return _keyAssignmentCollection.All.Where(x => x.Type == KeyAssignmentType.NormalKey).ToList().Find(key => (key as ISimplePreset)?.Code == KeyboardKeyShortCutToSimpleKeyAssignment(code));
            }

            if (CodeRepresentsSpecialKeyboardCharacter(code))
            {
                // Example: 0x04030000 has second byte 0x03, which maps to Home, so the search
                // looks for the normal-key preset built from Home's code.
                var realCode = SpecialKeyboardKeyToSimpleKeyAssignment(code);

                return _keyAssignmentCollection.All.Where(x => x.Type == KeyAssignmentType.NormalKey).ToList().Find(key => key is ISimplePreset preset && preset.Code == realCode);
            }

            if (CodeRepresentsShortcut(code))
            {
                // Matching is left to Shortcut.IsSameShortcut with the whole code; entries that
                // are not Shortcut count as no match.
                return _keyAssignmentCollection.All.Where(x => x.Type == KeyAssignmentType.Shortcut).ToList().Find(sc => (sc as Shortcut)?.IsSameShortcut(code) ?? false);
            }

            if (CodeRepresentsSoftwareFunction(code))
            {
                // Fetches every stored assignment for the pid and takes the first whose int layer
                // and button id both match; none gives a fresh NoAssignment, not one of the
                // SpecialAssignments instances.
                var functionAssignment = (await _keyAssignmentConfigurationChangeClient.Get(deviceIdString)).FirstOrDefault(x => x.Layer == (int)layer && x.ButtonId == keyNo);

                if (functionAssignment == null)
                {
                    return new NoAssignment();
                }
                
                return _assignmentConverter.GetClientAssignmentFromFunctionAssignment(functionAssignment);
            }

            if (CodeRepresentsMacro(code))
            {
                var outMacro = new Macro();
                var data = new byte[12288];
                byte miscFlags = 0;
                byte delaySource = 0;
                string funcName = null;
                ushort delayArg1 = 0, delayArg2 = 0;
                byte loopCount = 0;

                // Of the firmware's macro read, only the function name is used below; the buffers
                // and flags set here are overwritten by the out arguments.
                firmware.GetMacro(hidKey, layer, out miscFlags, out delaySource, out funcName, out delayArg1, out delayArg2, out loopCount, out data);

                outMacro.FunctionName = funcName;
                
                // The macro is identified by name alone, so two Macro entries sharing a function
                // name resolve to the first.
                return _keyAssignmentCollection.All.Where(x => x.Type == KeyAssignmentType.Macro).ToList().Find(key => (key as Macro).FunctionName == outMacro.FunctionName);
            }

            // Any code that fits none of the classes above is taken as a normal key and compared
            // whole with each preset's Code.
            return _keyAssignmentCollection.All.Where(x => x.Type == KeyAssignmentType.NormalKey).ToList().Find(key => (key as ISimplePreset).Code == code);
        }

        /// <summary>
        /// Picks the collection's list by family; any other family, such as
        /// HeadphonesMouseAndKeyboard, gets All.
        /// </summary>
        public IEnumerable<IKeyAssignment> GetAvailableKeyAssignmentsForDevice(Guid deviceId)
        {
            var deviceFamily = _deviceStateCollections.GetDeviceMetadataByGuid(deviceId).DeviceFamily;

            switch (deviceFamily)
            {
                case DeviceFamily.Mouse:
                    return _keyAssignmentCollection.MouseKeyAssignments;
                case DeviceFamily.Keyboard:
                    return _keyAssignmentCollection.KeyboardKeyAssignments;
                case DeviceFamily.Headphones:
                    return _keyAssignmentCollection.HeadsetKeyAssignments;
                default:
                    return _keyAssignmentCollection.All;
            }
        }

        /// <summary>
        /// Works for every family, headphones included, and reads only the change client, never the
        /// firmware.
        /// </summary>
        public async Task<IEnumerable<DeviceButtonAssignment>> GetDeviceAssignments(Guid deviceId)
        {
            var deviceIdString = await _deviceStateCollections.GetPidStringFromDeviceId(deviceId);
            _deviceStateCollections.GetMetadataByDevicePid(deviceIdString);

            var assignments = await _keyAssignmentConfigurationChangeClient.Get(deviceIdString);

            // Select is lazy: the converter runs each time the result is enumerated, not when the
            // task completes.
            return assignments.Select(x =>
            {
                var asg = _assignmentConverter.GetClientAssignmentFromFunctionAssignment(x);
                // The layer is stored as int and cast back; a value with no named ButtonLayers
                // member passes through unchanged.
                var layer = (ButtonLayers)x.Layer;
                return new DeviceButtonAssignment(x.ButtonId, layer, asg);
            });
        }

        /// <summary>
        /// True only for shortcut codes whose bits 16–23 are zero, such as 0x06002A00; 0x06012A00
        /// gives mask 1 and stays a shortcut.
        /// </summary>
        private bool CodeRepresentsKeyboardKeyMaskedAsShortcut(int shortcutCode)
        {
            if (!CodeRepresentsShortcut(shortcutCode))
            {
                return false;
            }

            var mask = (shortcutCode & 0xff0000) >> 16;

            return mask == 0;
        }

        /// <summary>
        /// Each classifier compares bits 24–31 with one value, e.g. 0x0B000005 &gt;&gt; 24 is 0x0B.
        /// On int, &gt;&gt; is arithmetic, so a code with bit 31 set yields a negative value and
        /// matches none of them.
        /// </summary>
        private bool CodeRepresentsShortcut(int keyAssignmentCode)
        {
             return keyAssignmentCode >> 24 == 0x06;
        }

        private bool CodeRepresentsSoftwareFunction(int keyAssignmentCode)
        {
            return keyAssignmentCode >> 24 == 0x0B;
        }

        private bool CodeRepresentsMacro(int keyAssignmentCode)
        {
            return keyAssignmentCode >> 24 == 0x07;
        }

        private bool CodeRepresentsSpecialKeyboardCharacter(int keyAssignmentCode)
        {
            return keyAssignmentCode >> 24 == 0x04;
        }
        
        /// <summary>
        /// Maps second byte 0x01–0x0B to a keyboard key and packs it with the KeyboardKeys group id
        /// through SimplePreset.CreateKeyCodeSequence; any other second byte leaves keycode 0, and
        /// that result still carries the group id.
        /// </summary>
        private int SpecialKeyboardKeyToSimpleKeyAssignment(int specialCode)
        {
            byte firstByte = (byte)EasySwitchKeyGroupId.KeyboardKeys;
            var secondByte = (specialCode & 0xff0000) >> 16;
            byte keycode = 0;

            switch (secondByte)
            {
                case 0x01:
                    keycode = KeyboardCharacter.Insert.Code;
                    break;
                case 0x02:
                    keycode = KeyboardCharacter.Delete.Code;
                    break;
                case 0x03:
                    keycode = KeyboardCharacter.Home.Code;
                    break;
                case 0x04:
                    keycode = KeyboardCharacter.End.Code;
                    break;
                case 0x05:
                    keycode = KeyboardCharacter.PageUp.Code;
                    break;
                case 0x06:
                    keycode = KeyboardCharacter.PageDown.Code;
                    break;
                case 0x07:
                    keycode = KeyboardCharacter.LeftCtrl.Code;
                    break;
                case 0x08:
                    keycode = KeyboardCharacter.LeftShift.Code;
                    break;
                case 0x09:
                    keycode = KeyboardCharacter.LeftAlt.Code;
                    break;
                case 0x0A:
                    keycode = KeyboardCharacter.LeftGUI.Code;
                    break;
                case 0x0B:
                    keycode = KeyboardCharacter.CapsLock.Code;
                    break;
            }

            return SimplePreset.CreateKeyCodeSequence(firstByte, keycode);
        }

        /// <summary>
        /// Takes bits 8–15 as the key byte and drops the rest, so 0x06002A00 gives 0x2A, packed
        /// with the KeyboardKeys group id.
        /// </summary>
        private int KeyboardKeyShortCutToSimpleKeyAssignment(int shortcutCode)
        {
            var keyAssignment = (shortcutCode & 0xff00) >> 8;

            return SimplePreset.CreateKeyCodeSequence((byte)EasySwitchKeyGroupId.KeyboardKeys, (byte)keyAssignment);
        }
    }
}
