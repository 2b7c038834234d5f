/*
 * Routes every headset setting call by device id: an id listed in
 * DeviceMockFactory.GetDeviceConfigurations is answered locally, and any other id is passed to the
 * wrapped IHeadsetConfigurator. The only state is that id list, built once in the constructor and
 * then only read by IsRealDevice. For a listed id, each Change method reports success without
 * reaching the wrapped configurator, and GetConfiguration returns null. For any other id, the
 * wrapped configurator's result, or its exception, reaches the caller unchanged. Calls need no
 * particular order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceConfig.Headset;
using Altevex.AltevexApplication.DeviceConfig.Headset.Models;
using Altevex.AltevexApplication.DeviceConfig.Models;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities.DeviceConfiguration;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;
using Altevex.WPF.WpfApplication.Mocks.Factories;

namespace Altevex.WPF.WpfApplication.Mocks
{
    /// <summary>
    /// Implements the same IHeadsetConfigurator interface it wraps, so it can be passed anywhere
    /// the inner configurator is expected.
    /// </summary>
    public class HeadsetConfiguratorDecorator : IHeadsetConfigurator
    {
        /// <summary>
        /// Receives every call whose id is absent from _mockedDevices and is never called for a
        /// listed id.
        /// </summary>
        private readonly IHeadsetConfigurator _configurator;
        /// <summary>
        /// Read only through IsRealDevice. Only the DeviceId of each entry is used; other
        /// configuration data in the entries is ignored here.
        /// </summary>
        private readonly IEnumerable<DeviceConfiguration> _mockedDevices;

        public HeadsetConfiguratorDecorator(IHeadsetConfigurator configurator)
        {
            _configurator = configurator;
            // ToList runs the factory once and keeps the results in a list, so each lookup reads
            // that stored list rather than calling the factory again. Any entries the factory
            // would produce later are not seen.
            _mockedDevices = DeviceMockFactory.GetDeviceConfigurations().ToList();
        }

        public async Task<bool> Change3DAudioActiveState(Guid deviceId, ActiveState active)
        {
            // The || short-circuits: for a listed id, !IsRealDevice is true, so the method returns
            // true and the inner call is never made or awaited. For an unlisted id the left side
            // is false, and the result is whatever the inner configurator returns. The Change
            // methods that follow use this same pattern.
            return !IsRealDevice(deviceId) || await _configurator.Change3DAudioActiveState(deviceId, active);
        }

        public async Task<bool> Change3DAudioPreset(Guid deviceId, Waves3DAudioPreset change)
        {
            return !IsRealDevice(deviceId) || await _configurator.Change3DAudioPreset(deviceId, change);
        }

        public async Task<bool> ChangeChannelMixLevel(Guid deviceId, LevelValue change)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeChannelMixLevel(deviceId, change);
        }

        public async Task<bool> ChangeGameDialogActiveState(Guid deviceId, ActiveState active)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeGameDialogActiveState(deviceId, active);
        }

        public async Task<bool> ChangeGameDialogLevel(Guid deviceId, LevelValue change)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeGameDialogLevel(deviceId, change);
        }

        public async Task<bool> ChangeGameSpatializerActiveState(Guid deviceId, ActiveState active)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeGameSpatializerActiveState(deviceId, active);
        }

        public async Task<bool> ChangeMicrophoneEqConfiguration(Guid deviceId, double[] eqBands)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeMicrophoneEqConfiguration(deviceId, eqBands);
        }

        public async Task<bool> ChangeNoiseGateActiveState(Guid deviceId, ActiveState active)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeNoiseGateActiveState(deviceId, active);
        }

        public async Task<bool> ChangeNoiseGateLevel(Guid deviceId, LevelValue change)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeNoiseGateLevel(deviceId, change);
        }

        public async Task<bool> ChangeSingleOutputEqConfiguration(Guid deviceId, OutputEqConfiguration config)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeSingleOutputEqConfiguration(deviceId, config);
        }

        public async Task<bool> ChangeEqActiveState(Guid deviceId, bool isActive)
        {
            // ConfigureAwait(false) is used only here, so after this await the method may continue
            // off the captured synchronization context. That is harmless because the only
            // remaining work is returning the bool.
            return !IsRealDevice(deviceId) || await _configurator.ChangeEqActiveState(deviceId, isActive).ConfigureAwait(false);
        }

        public async Task<bool> ChangeAllOutputEqConfiguration(Guid deviceId, IEnumerable<OutputEqConfiguration> config)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeAllOutputEqConfiguration(deviceId, config);
        }

        public async Task<bool> ChangeSuperHumanHearingActiveState(Guid deviceId, ActiveState active)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeSuperHumanHearingActiveState(deviceId, active);
        }

        public async Task<bool> ChangeSuperHumanHearingLevel(Guid deviceId, LevelValue change)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeSuperHumanHearingLevel(deviceId, change);
        }

        public async Task<bool> ChangeSuperHumanHearingPreset(Guid deviceId, SuperHumanHearingPreset change)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeSuperHumanHearingPreset(deviceId, change);
        }

        public async Task<bool> ChangeWindowsInputMuteConfiguration(Guid deviceId, MuteState muteState)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeWindowsInputMuteConfiguration(deviceId, muteState);
        }

        public async Task<bool> ChangeWindowsInputVolumeConfiguration(Guid deviceId, LevelValue volumeChange)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeWindowsInputVolumeConfiguration(deviceId, volumeChange);
        }

        public async Task<bool> ChangeWindowsOutputMuteConfiguration(Guid deviceId, MuteState muteState)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeWindowsOutputMuteConfiguration(deviceId, muteState);
        }

        public async Task<bool> ChangeWindowsOutputVolumeConfiguration(Guid deviceId, LevelValue change)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeWindowsOutputVolumeConfiguration(deviceId, change);
        }

        public async Task<bool> ChangeAutomaticStandbyActiveState(Guid deviceId, ActiveState active)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeAutomaticStandbyActiveState(deviceId, active);
        }

        public async Task<bool> ChangeAutomaticStandbyIlluminationEnabledState(Guid deviceId, ActiveState illuminationEnabled)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeAutomaticStandbyIlluminationEnabledState(deviceId, illuminationEnabled);
        }

        public async Task<bool> ChangeAutomaticStandbySensorEnabledState(Guid deviceId, ActiveState sensorEnabled)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeAutomaticStandbySensorEnabledState(deviceId, sensorEnabled);
        }

        public async Task<bool> ChangeAutomaticStandbySecButtonsEnabledState(Guid deviceId, ActiveState secButtonsEnabled)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeAutomaticStandbySecButtonsEnabledState(deviceId, secButtonsEnabled);
        }

        public async Task<bool> ChangeAutomaticStandbyStandbyTimerState(Guid deviceId, int standbyTimer)
        {
            // The timer value is passed on as it is, and nothing is checked here; for a listed id
            // it is not looked at at all.
            return !IsRealDevice(deviceId) || await _configurator.ChangeAutomaticStandbyStandbyTimerState(deviceId, standbyTimer);
        }

        public async Task<HeadsetConfiguration> GetConfiguration(Guid deviceId)
        {
            return IsRealDevice(deviceId)
                ? await _configurator.GetConfiguration(deviceId)
                : null;
        }

        public async Task<bool> ChangeMicMonitorLevel(Guid deviceId, LevelValue level)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeMicMonitorLevel(deviceId, level);
        }

        public async Task<bool> ChangeMicMonitorActiveState(Guid deviceId, ActiveState active)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeMicMonitorActiveState(deviceId, active);
        }

        public async Task<bool> ChangeBassBoostActiveState(Guid deviceId, ActiveState active)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeBassBoostActiveState(deviceId, active);
        }

        public async Task<bool> ChangeBassBoostLevel(Guid deviceId, LevelValue level)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeBassBoostLevel(deviceId, level);
        }
        public async Task<bool> ChangeTrebleBoostActiveState(Guid deviceId, ActiveState active)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeTrebleBoostActiveState(deviceId, active);
        }

        public async Task<bool> ChangeTrebleBoostLevel(Guid deviceId, LevelValue level)
        {
            return !IsRealDevice(deviceId) || await _configurator.ChangeTrebleBoostLevel(deviceId, level);
        }


        /// <summary>
        /// Linear scan of the stored list on every call. An empty list makes every id count as
        /// real, so all calls are forwarded. A duplicate id in the list gives the same result as a
        /// single entry.
        /// </summary>
        private bool IsRealDevice(Guid deviceId)
            => _mockedDevices.Any(x => x.DeviceId == deviceId) == false;
    }
}
