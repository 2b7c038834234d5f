/*
 * Builds a keyboard's configuration snapshot from its static metadata and the key assignments read
 * through the key assignment configurator. GetConfiguration copies a reduced set of the static
 * keyboard information. It then reads every key of the layout on every available layer, one
 * awaited firmware read at a time, and sets fixed automatic standby values.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.Keyboard.Models;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.SharedCore.Entities.DeviceConfiguration;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;
using Altevex.SharedCore.Entities.KeyAssignment;
using AssignmentLayer = Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.AssignmentLayer;
using NullReferenceException = System.NullReferenceException;

namespace Altevex.AltevexApplication.DeviceConfig.Keyboard
{
    public class KeyboardConfigurator : IKeyboardConfigurator
    {
        private IDeviceStateCollections _deviceStateCollections;
        private readonly ILogger<KeyboardConfigurator> _logger;
        private readonly IKeyAssignmentConfigurator _keyAssignmentConfigurator;

        public KeyboardConfigurator(IDeviceStateCollections deviceStateColections, IKeyAssignmentConfigurator keyAssignmentConfigurator, ILogger<KeyboardConfigurator> logger)
        {
            _deviceStateCollections = deviceStateColections;
            _keyAssignmentConfigurator = keyAssignmentConfigurator;
            _logger = logger;
        }

        /// <summary>
        /// Throws KeyNotFoundException when the capabilities are not StaticKeyboardInformation, and
        /// that exception passes through uncaught. A NullReferenceException raised anywhere inside
        /// is logged and rethrown.
        /// </summary>
        public async Task<KeyboardConfiguration> GetConfiguration(Guid deviceId)
        {
            try
            {
                var keyboardInformation = _deviceStateCollections.GetDeviceMetadataByGuid(deviceId)
                    .DeviceCapabilities as StaticKeyboardInformation;

                if(keyboardInformation == null)
                    throw new KeyNotFoundException("Unknown device");

                // Copies only these five properties, so AvailableLayers and any other members keep
                // their defaults in the returned information.
                var minimizedInformation = new StaticKeyboardInformation
                {
                    FormFactor = keyboardInformation?.FormFactor ?? FormFactor.Unknown,
                    KeyboardLayout = keyboardInformation?.KeyboardLayout,
                    Layout = keyboardInformation?.Layout,
                    BaseLayerImage = keyboardInformation?.BaseLayerImage,
                    DeviceCapabilityInformation = keyboardInformation?.DeviceCapabilityInformation
                };

                // Holds one assignment map per layer; a layer listed twice in AvailableLayers
                // makes Add throw ArgumentException, which is not caught here.
                var assignmentLayers = new Dictionary<ButtonLayers, AssignmentLayer>();
                foreach (var layer in keyboardInformation.AvailableLayers)
                {
                    var keyAssignments = new Dictionary<int, IKeyAssignment>();

                    foreach (var key in keyboardInformation.KeyboardLayout.Keys)
                    {
                        // Reads run one after another, so 100 keys on 3 layers cost 300 awaited
                        // firmware reads. A code with no match stores null for that key, and a key
                        // id that appears twice makes Add throw.
                        var keyAssignment = await _keyAssignmentConfigurator.GetKeyAssignmentConfiguration(deviceId, key.Id, layer);
                        keyAssignments.Add(key.Id, keyAssignment);
                    }
                    assignmentLayers.Add(layer, new AssignmentLayer(keyAssignments));
                }

                var currentState = new ActiveKeyboardConfiguration(assignmentLayers);
                // The standby values are set here rather than read from the device: every flag is
                // false and the timer is zero.
                return new KeyboardConfiguration(minimizedInformation, currentState)
                {
                    AutomaticStandbyConfiguration = new AutomaticStandbyConfiguration
                    {
                        Active = false,
                        IlluminationEnabled = false,
                        SecButtonsEnabled = false,
                        SensorEnabled = false,
                        StandbyTimer = 0
                    }
                };
            }
            catch (NullReferenceException ex)
            {
                // The bare throw keeps the original exception and stack trace for the caller after
                // logging.
                _logger.LogError(ex, "An NullReferenceException was thrown while reading out keyboard configuration");
                throw;
            }
        }

        public async Task<bool> ChangeAutomaticStandbyActiveState(Guid deviceId, ActiveState active)
        {
            return await Task.Run(() => { return false; });
        }
        
        public async Task<bool> ChangeAutomaticStandbySettingActive(Guid deviceID, bool change)
        {
            return await Task.Run(() => { return false; });
        }
        
        public async Task<bool> ChangeAutomaticStandbyIlluminationEnabledState(Guid deviceId, ActiveState illuminationEnabled)
        {
            return await Task.Run(() => { return false; });
        }
        
        public async Task<bool> ChangeAutomaticStandbySensorEnabledState(Guid deviceId, ActiveState sensorEnabled)
        {
            return await Task.Run(() => { return false; });
        }
        
        public async Task<bool> ChangeAutomaticStandbySecButtonsEnabledState(Guid deviceId, ActiveState secButtonsEnabled)
        {
            return await Task.Run(() => { return false; });
        }
        
        public async Task<bool> ChangeAutomaticStandbyStandbyTimerState(Guid deviceId, int standbyTimer)
        {
            return await Task.Run(() => { return false; });
        }
    }
}
