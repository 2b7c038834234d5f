/*
 * Wraps an IMouseConfigurator so mouse changes for mocked devices never reach the real
 * configurator. Every change method answers true for a mocked id without touching any
 * configuration, and GetMouseConfiguration returns null for it. Other ids are forwarded unchanged.
 * The constructor loads the mocked set from DeviceMockFactory whatever the developer-mode option
 * says.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceConfig.Models;
using Altevex.AltevexApplication.DeviceConfig.Mouse;
using Altevex.SharedCore.Entities.MouseConfiguration.Configuration;
using Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;
using Altevex.WPF.WpfApplication.Mocks.Factories;

namespace Altevex.WPF.WpfApplication.Mocks
{
    public class MouseConfiguratorDecorator : IMouseConfigurator
    {
        private readonly IMouseConfigurator _mouseConfigurator;
        /// <summary>
        /// Materialised with ToList so the factory is called once and IsMockedDevice scans a fixed
        /// set.
        /// </summary>
        private readonly IEnumerable<DeviceConfiguration> _mockedDevices;

        public MouseConfiguratorDecorator(IMouseConfigurator mouseConfigurator)
        {
            _mouseConfigurator = mouseConfigurator;
            _mockedDevices = DeviceMockFactory.GetDeviceConfigurations().ToList();
        }

        public async Task<bool> ChangeAngleSnapingConfiguration(Guid deviceId, AngleSnappingConfigurationChange change)
        { 
            // True only reports success; nothing in the mocked configuration is changed.
            if (IsMockedDevice(deviceId)) return true;
            return await _mouseConfigurator.ChangeAngleSnapingConfiguration(deviceId, change);
        }

        public async Task<bool> ChangeDpiConfiguration(Guid deviceId, DpiConfigurationChange change)
        {
            if (IsMockedDevice(deviceId)) return true;
            return await _mouseConfigurator.ChangeDpiConfiguration(deviceId, change);
        }

        public async Task<bool> ChangeDpiLevelConfiguration(Guid deviceId, int selectedDpiLevel)
        {
            if (IsMockedDevice(deviceId)) return true;
            return await _mouseConfigurator.ChangeDpiLevelConfiguration(deviceId, selectedDpiLevel);
        }

        public async Task<bool> ChangeLiftoffDistanceConfiguration(Guid deviceId, LiftoffDistanceConfigurationChange change)
        {
            if (IsMockedDevice(deviceId)) return true;
            return await _mouseConfigurator.ChangeLiftoffDistanceConfiguration(deviceId, change);
        }

        /// <summary>
        /// The polling rate arrives as a plain int and is forwarded as is for real devices.
        /// </summary>
        public async Task<bool> ChangePollingRateConfiguration(Guid deviceId, int change)
        {
            if (IsMockedDevice(deviceId)) return true;
            return await _mouseConfigurator.ChangePollingRateConfiguration(deviceId, change);
        }

        public async Task<bool> ChangeZeroDebounceConfiguration(Guid deviceId, bool change)
        {
            if (IsMockedDevice(deviceId)) return true;
            return await _mouseConfigurator.ChangeZeroDebounceConfiguration(deviceId, change);
        }
        
        public async Task<MouseConfiguration> GetMouseConfiguration(Guid deviceId)
        {
            // Mocked devices have no mouse configuration here, so callers get null rather than the
            // factory data.
            if (IsMockedDevice(deviceId)) return null;
            return await _mouseConfigurator.GetMouseConfiguration(deviceId);

        }

        private bool IsMockedDevice(Guid deviceId)
        {
            // Matched by DeviceId against the list built in the constructor.
            return _mockedDevices.Any(x => x.DeviceId == deviceId);
        }
    }
}
