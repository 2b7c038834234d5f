/*
 * Wraps an IKeyAssignmentConfigurator in the same way: ids from
 * DeviceMockFactory.GetDeviceConfigurations get fixed local answers, and all other ids go to the
 * wrapped configurator. Assignment lists for listed ids come from the injected
 * IKeyAssignmentCollection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.SimplePresets;
using Altevex.AltevexApplication.DeviceConfig.Models;
using Altevex.WPF.WpfApplication.Mocks.Factories;

namespace Altevex.WPF.WpfApplication.Mocks
{
    public class KeyAssignmentConfiguratorDecorator : IKeyAssignmentConfigurator
    {
        private IKeyAssignmentConfigurator _keyAssignmentConfigurator;
        private IEnumerable<DeviceConfiguration> _mockedDevices;
        private IKeyAssignmentCollection _keyAssignmentCollection;

        public KeyAssignmentConfiguratorDecorator(IKeyAssignmentConfigurator keyAssignmentConfigurator, IKeyAssignmentCollection keyAssignmentCollection)
        {
            _keyAssignmentConfigurator = keyAssignmentConfigurator;
            // Built once with ToList and then only read by IsRealDevice.
            _mockedDevices = DeviceMockFactory.GetDeviceConfigurations().ToList();
            _keyAssignmentCollection = keyAssignmentCollection;
        }

        public async Task<bool> ChangeKeyAssignmentConfiguration(Guid deviceId, int keyNo, SharedCore.Entities.KeyAssignment.ButtonLayers layer,
            SharedCore.Entities.KeyAssignment.IKeyAssignment keyAssignment)
        {
            // The cast to byte runs in the default unchecked context and keeps only the low 8
            // bits, so a keyNo of 257 reaches the inner call as 1. For a listed id, no cast or
            // call happens, and the method returns true.
            return !IsRealDevice(deviceId) || await _keyAssignmentConfigurator.ChangeKeyAssignmentConfiguration(deviceId, (byte) keyNo, layer, keyAssignment);
        }

        public IEnumerable<SharedCore.Entities.KeyAssignment.IKeyAssignment> GetAvailableKeyAssignmentsForDevice(Guid deviceId)
        {
            // A listed id receives the whole collection, not a list filtered for that device.
            return IsRealDevice(deviceId) ? _keyAssignmentConfigurator.GetAvailableKeyAssignmentsForDevice(deviceId) : _keyAssignmentCollection.All;
        }

        public async Task<IEnumerable<DeviceButtonAssignment>> GetDeviceAssignments(Guid deviceId)
        {
            // A listed id gets a new empty list, never null, so callers can enumerate the result
            // directly.
            return IsRealDevice(deviceId) ? await _keyAssignmentConfigurator.GetDeviceAssignments(deviceId).ConfigureAwait(false) : new List<DeviceButtonAssignment>();
        }

        public async Task<SharedCore.Entities.KeyAssignment.IKeyAssignment> GetKeyAssignmentConfiguration(Guid deviceId, int keyNo, SharedCore.Entities.KeyAssignment.ButtonLayers layer)
        {
            // A listed id receives this same fixed MultimediaFunction whatever keyNo and layer are
            // given, and a new instance is made on each call.
            return IsRealDevice(deviceId) ? await _keyAssignmentConfigurator.GetKeyAssignmentConfiguration(deviceId, keyNo, layer) : new MultimediaFunction(6, "Mute", 0xe934);
        }

        private bool IsRealDevice(Guid deviceId)
            => _mockedDevices.Any(x => x.DeviceId == deviceId) == false;
    }
}
