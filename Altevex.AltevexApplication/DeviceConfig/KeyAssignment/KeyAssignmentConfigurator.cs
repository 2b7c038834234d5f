/*
 * Translates between key assignment objects and the raw values that a device's firmware stores per
 * key and layer. The write and read paths both resolve the device id to a product id, metadata and
 * a firmware communication object. Both then remap mouse keys on non-base layers onto the Windows
 * layer at a shifted address. Writing picks a firmware call by assignment type, and
 * software-driven assignments are also stored with the software functions provider under the key
 * number the read path later uses. Reading fetches a 32-bit code and classifies it by its bit
 * fields to find the matching entry in the key assignment collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.KeyAssignment.SimplePresets;
using Altevex.AltevexApplication.Models.KeyAssignmentModels;
using Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;
using Altevex.AltevexApplication.Models.KeyAssignmentModels.HIDKeys;
using Altevex.AltevexApplication.Models.KeyAssignmentModels.SoftwareFunctions;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.KeyAssignment
{
    public class KeyAssignmentConfigurator : IKeyAssignmentConfigurator
    {
        private IDeviceStateCollections _deviceStateCollections;
        /// <summary>
        /// Keeps software function objects per product id and key number, because the firmware
        /// receives only the function's code.
        /// </summary>
        private ISoftwareFunctionsProvider _softwareFunctionsProvider;
        private IKeyAssignmentCollection _keyAssignmentCollection;

        public KeyAssignmentConfigurator(IDeviceStateCollections deviceStateCollections,
            ISoftwareFunctionsProvider softwareFunctionsProvider, IKeyAssignmentCollection keyAssignmentCollection)
        {
            _deviceStateCollections = deviceStateCollections;
            _softwareFunctionsProvider = softwareFunctionsProvider;
            _keyAssignmentCollection = keyAssignmentCollection;
        }

        /// <summary>
        /// Returns the firmware call's result and throws ArgumentException for an assignment type
        /// that no branch below handles.
        /// </summary>
        public async Task<bool> ChangeKeyAssignmentConfiguration(Guid deviceId, int keyNo,
            KeyAssignmentLayer layer, IKeyAssignment keyAssignment)
        {
            var pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var metadata = _deviceStateCollections.GetDeviceMetadataByGuid(deviceId);
            var fwComm = await _deviceStateCollections.GetFirmwareCommunicationForPid(pid);
            
            if(metadata.DeviceFamily == DeviceFamily.Mouse && layer != KeyAssignmentLayer.Base)
            {
                // keyNo is given normalized (starting with 1. A conversion to firmware address is necessary
                var baseBtnCount = (byte)metadata.MainDisplayData.ButtonLayers.Count();
                // Example: with 5 entries in ButtonLayers, key 2 becomes address 6 (2 + 5 - 1);
                // the byte casts wrap any result above 255.
                keyNo = (byte)(keyNo + baseBtnCount - (byte)1);
                layer = KeyAssignmentLayer.Windows;
            }
            
            var bKeyNo = (byte)keyNo;
            var bLayer = (byte)layer;
            
            // This check comes before the Type tests. On a mouse, a KeyboardFunction is therefore
            // sent as a shortcut with a zero modifier byte and the HID code looked up from its
            // assignment code, not through SetKeyData.
            if (keyAssignment is KeyboardFunction keyboardFunction && metadata.DeviceFamily == DeviceFamily.Mouse)
            {
                var hidKey = KeyboardCharacters.GetByAssignmentCode(keyboardFunction.Code);
                return await fwComm.SetShortCut(bKeyNo, bLayer, 0x00, hidKey.Code);
            }

            if (keyAssignment.Type == KeyAssignmentType.SimplePreset)
            {
                // Relies on every assignment of this Type implementing ISimplePreset, since the as
                // cast otherwise yields null.
                var simplePreset = keyAssignment as ISimplePreset;
                
                return await fwComm.SetKeyData(bKeyNo, simplePreset.Code, bLayer);
            }
            
            if (keyAssignment.Type == KeyAssignmentType.Shortcut)
            {
                var shortcut = keyAssignment as IShortcut;
                
                return await fwComm.SetShortCut(bKeyNo, bLayer, (byte)shortcut.Modifiers, shortcut.Key.Code);
            }

            if (keyAssignment.Type == KeyAssignmentType.SoftwareDriven)
            {
                // The function is stored before the firmware write and under the shifted key
                // number, so the read path finds it under the same number.
                SoftwareFunction softwareFunction = keyAssignment as SoftwareFunction;
                // first we need to store the function
                await _softwareFunctionsProvider.AddSoftwareFunction(pid, keyNo, softwareFunction);
                // then just set the assigned key code
                return await fwComm.SetKeyData(bKeyNo, softwareFunction.Code, bLayer);
            }

            if (keyAssignment.Type == KeyAssignmentType.Macro)
            {
                throw new NotImplementedException();
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// Devices of any other family, such as headsets, get the full collection.
        /// </summary>
        public IEnumerable<IKeyAssignment> GetAvailableKeyAssignmentsForDevice(Guid deviceId)
        {
            var metadata = _deviceStateCollections.GetDeviceMetadataByGuid(deviceId);
            switch (metadata.DeviceFamily)
            {
                case DeviceFamily.Mouse:
                    return _keyAssignmentCollection.MouseKeyAssignments;
                case DeviceFamily.Keyboard:
                    return _keyAssignmentCollection.KeyboardKeyAssignments;
            }
            
            return _keyAssignmentCollection.All;
        }

        public async Task<IKeyAssignment> GetKeyAssignmentConfiguration(Guid deviceId, int keyNo, KeyAssignmentLayer layer)
        {
            var pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var metadata = _deviceStateCollections.GetDeviceMetadataByGuid(deviceId);
            var fwComm = await _deviceStateCollections.GetFirmwareCommunicationForPid(pid);
            if(metadata.DeviceFamily == DeviceFamily.Mouse && layer != KeyAssignmentLayer.Base)
            {
                var baseBtnCount = (byte)metadata.MainDisplayData.ButtonLayers.Count();
                keyNo = (byte)(keyNo + baseBtnCount - (byte)1);
                layer = KeyAssignmentLayer.Windows;
            }
            var keyNumber = (byte) keyNo;
            // As in the write path, mouse non-base layers are read from the Windows layer at a
            // shifted key address.
            var code = await fwComm.GetKeyData(keyNumber, (byte) layer);
            
            // Masked keyboard keys also pass CodeRepresentsShortcut, so this test must come first.
            // Example: 0x06004100 has top byte 0x06 and a zero third byte, so 0x41 goes into
            // CreateKeyCodeSequence(12, 0x41) and the preset with that code is returned.
            if(CodeRepresentsKeyboardKeyMaskedAsShortcut(code))
            {
                // simple presets are represented by a keycode sequence in a shortcut message
                return _keyAssignmentCollection.All
                    .Where(x => x.Type == KeyAssignmentType.SimplePreset)
                    .ToList()
                    .Find(key => (uint) (key as ISimplePreset).Code == KeyboardKeyShortCutToSimpleKeyAssignment(code));
            }
            
            if (CodeRepresentsShortcut(code))
            {
                // Compares the whole 32-bit code with each Shortcut's ToComparisonCode; Find
                // returns null when nothing matches.
                return _keyAssignmentCollection.All
                    .Where(x => x.Type == KeyAssignmentType.Shortcut)
                    .ToList()
                    .Find(sc => (sc as Shortcut).ToComparisonCode() == code);
            }

            if (CodeRepresentsSoftwareFunction(code))
            {
                // Looked up by the shifted key number, the same one the write path stored it
                // under.
                return await _softwareFunctionsProvider.GetSoftwareFunction(pid, keyNumber);
            }

            // Any other code is compared directly with each simple preset's Code, and the result
            // is null if none matches.
            return _keyAssignmentCollection.All
                .Where(x => x.Type == KeyAssignmentType.SimplePreset)
                .ToList()
                .Find(key => (key as ISimplePreset).Code == code);
        }

        /// <summary>
        /// Takes bits 8 to 15 of the code and builds a key code sequence from them, with 12 as the
        /// first argument.
        /// </summary>
        private int KeyboardKeyShortCutToSimpleKeyAssignment(uint shortcutCode)
        {
            return SimplePreset.CreateKeyCodeSequence(12, (byte) ((shortcutCode & 0xFF00) >> 8));
        }

        private bool CodeRepresentsKeyboardKeyMaskedAsShortcut(uint shortcutCode)
        {
            if (!CodeRepresentsShortcut(shortcutCode)) return false;
            // A zero in bits 16 to 23 separates a keyboard key sent as a shortcut from other
            // shortcuts.
            return ((shortcutCode & 0xFF0000) >> 16) == 0x00;
        }

        private bool CodeRepresentsShortcut(uint keyAssignmentCode)
        {
            return (keyAssignmentCode >> 24) == 0x06;
        }

        private bool CodeRepresentsSoftwareFunction(uint keyAssignmentCode)
        {
            return (keyAssignmentCode >> 24) == 0x0B;
        }
    }
}
