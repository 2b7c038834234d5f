using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.ConfigureDevice;
using Altevex.AltevexApplication.ConfigureDevice.HeadsetConfigurationModels;
using Altevex.AltevexApplication.ConfigureDevice.HeadsetConfigurationModels.Events;
using Altevex.AltevexApplication.DeviceConfig.Headset.Models.Configuration;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.Headset
{
    /// <summary>
    /// Every call looks up the pid and audio comm for the device again, so nothing device-specific
    /// is cached between calls. Setters return the device layer's result, and some map known
    /// exception types to false.
    /// </summary>
    public class HeadsetConfigurator : IHeadsetConfigurator
    {
        private IDeviceStateCollections _deviceStateCollections;
        private readonly IMediator _mediator;
        private readonly ILogger<HeadsetConfigurator> _logger;

        public HeadsetConfigurator(IDeviceStateCollections deviceStateColections,
            IMediator mediator,
            ILogger<HeadsetConfigurator> logger)
        {
            _deviceStateCollections = deviceStateColections;
            _mediator = mediator;
            _logger = logger;
        }

        /// <summary>
        /// Get all configuration settings of a device
        /// </summary>
        public async Task<HeadsetConfiguration> GetConfiguration(Guid deviceId)
        {
            // The pid resolved here is passed to every comm call, including the reads.
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            // A missing render or capture endpoint is only logged. Reading continues, so any
            // failure shows up later in the comm getters.
            if (string.IsNullOrEmpty(comm.RenderId))
            {
                _logger.LogError($"Windows Render endpoint for device with Guid {deviceId} could not be found");
            }
            if (string.IsNullOrEmpty(comm.CaptureId))
            {
                _logger.LogError($"Windows Capture endpoint for device with Guid {deviceId} could not be found");
            }

            // The "as" cast yields null when the capabilities are not StaticHeadsetInformation, so
            // HeadsetInformation can be null in the result rather than causing an error here.
            var metadata = _deviceStateCollections.GetDeviceMetadataByGuid(deviceId).DeviceCapabilities as StaticHeadsetInformation;
            try
            {
                // Standby and power saving are not read from the device. They are always reported
                // as inactive.
                bool isActive = false;
                // The getters are awaited one after another. One failing read aborts the whole
                // configuration, and no partial result is returned.
                var configuration = new HeadsetConfiguration()
                {
                    Audio3DConfiguration = new ()
                    {
                        Active = await comm.Get3DAudioActiveState(pid),
                        Preset = await comm.Get3DAudioPreset(pid),
                    },
                    AutomaticStandbyConfiguration = new ()
                    {
                        Active = isActive
                    },
                    ChannelMixConfiguration = new ()
                    {
                        Level = await comm.GetChannelMix(pid),
                    },
                    GameDialogLevelConfiguration = new ()
                    {
                        Active = await comm.GetGameDialogueBoost(pid),
                        Level = await comm.GetGameDialogueBoostLevel(pid),
                    },
                    GameSpatializerConfiguration = new ()
                    {
                        Active = await comm.GetGameSpatializerActiveState(pid),
                    },
                    NoiseGateThresholdConfiguration = new ()
                    {
                        Active = await comm.GetNoiseGateOnOff(pid),
                        Level = await comm.GetNoiseGateLevel(pid),
                    },
                    PowerSavingConfiguration = new ()
                    {
                        Active = isActive,
                    },
                    SuperHumanHearingConfiguration = new ()
                    {
                        Active = await comm.GetSuperHumanHearingActive(pid),
                        Level = await comm.GetSuperHumanHearingLevel(pid),
                        Preset = await comm.GetSuperHumanHearing(pid),
                    },
                    VariableMicMonitoringConfiguration = new ()
                    {
                        Active = await comm.GetMicMonitorActive(),
                        Level = await comm.GetMicMonitor(pid),
                    },
                    VolumeConfiguration = new ()
                    {
                        InputMute = await comm.GetWindowsDeviceInputMute(pid) ? MuteState.Unmuted : MuteState.Muted,
                        InputVolume = await comm.GetWindowsDeviceInputVolume(pid),
                        OutputMute = await comm.GetWindowsDeviceOutputMute(pid) ? MuteState.Unmuted : MuteState.Muted,
                        OutputVolume = await comm.GetWindowsDeviceOutputVolume(pid),
                    },
                    OutputEqConfiguration = (await comm.GetOutputEQ(pid)).ToList(),
                    HeadsetInformation = metadata
                };
                return configuration;
            }
            catch (NullReferenceException ex)
            {
                // Only NullReferenceException is logged here. "throw;" rethrows it with its
                // original stack trace, and other exception types propagate without a log entry.
                _logger.LogError(ex, "An NullReferenceException was thrown while reading out headset configuration");
                throw;
            }
        }

        /// <summary>
        /// Set a new 3D audio preset for a device
        /// </summary>
        /// <param name="deviceId">ID of the device</param>
        /// <param name="change">3D-Preset the device should switch to</param>
        public async Task<bool> Change3DAudioPreset(Guid deviceId, Waves3DAudioPreset change)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            // Telemetry is published before the device is changed, so the event is recorded even
            // when the setter returns false or throws. If publishing throws, the setting is never
            // applied. Every setter below follows this order.
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "3DAudioPreset", change.ToString()));
            return await comm.Set3DAudioPreset(pid, change);
        }

        /// <summary>
        /// Change 3D audio configuration
        /// </summary>
        public async Task<bool> Change3DAudioActiveState(Guid deviceId, ActiveState active)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            // Resolved per call. The returned comm is used only for this one change.
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "3DAudioActiveState", active.ToString()));
            // The ActiveState value is sent as its numeric enum value, so the device side depends
            // on the enum's underlying numbers. The same cast is used by the other active-state
            // setters.
            return await comm.Set3DAudioActiveState(pid, (double)active);
        }

        /// <summary>
        /// Change Eq configuration of the microphone
        /// </summary>
        public async Task<bool> ChangeMicrophoneEqConfiguration(Guid deviceId, double[] eqBands)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            // A null eqBands throws here, before the device is touched.
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "MicrophoneEqConfiguration",
                string.Join(';', eqBands)));
            try
            {
                // An ArgumentException from the device layer becomes false instead of being
                // thrown. Its subclasses ArgumentNullException and ArgumentOutOfRangeException are
                // caught as well. An exception raised while building the telemetry text above is
                // outside this try and still propagates.
                return await comm.SetMicEq(pid, eqBands);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Change single eq band configuration for device
        /// </summary>
        public async Task<bool> ChangeSingleOutputEqConfiguration(Guid deviceId, OutputEqConfiguration config)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            // Only the single given band is sent. All other bands stay as they are on the device.
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "OutputEqConfiguration", $"Band: {config.Band}, Value:{config.Value}"));
            try
            {
                return await comm.SetOutputEQ(pid, config.Band, config.Value);
            }
            catch (ArgumentException)
            {
                // ArgumentException is reported as false, as for the microphone EQ.
                return false;
            }
        }

        /// <summary>
        /// Change all Eq bands configuration for device
        /// </summary>
        public async Task<bool> ChangeAllOutputEqConfiguration(Guid deviceId, List<OutputEqConfiguration> config)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            // The telemetry text lists bands in the caller's order, not in the sorted order sent
            // to the device.
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "AllOutputEqConfiguration", string.Join(", ", config.Select(x => $"Band: {x.Band} Value: {x.Value}"))));
            try
            {
                // Sorting by Band makes the array position follow band order whatever order the
                // caller used; the band numbers themselves are dropped. For example, bands {2:
                // 3.0, 0: 1.0, 1: -2.0} are sent as [1.0, -2.0, 3.0]. A duplicate band yields two
                // entries, and a missing band shifts every later value down one slot.
                return await comm.SetOutputEQ(pid, config.OrderBy(x => x.Band).Select(x => x.Value).ToArray());
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Change SuperHumanHearing preset
        /// </summary>
        public async Task<bool> ChangeSuperHumanHearingPreset(Guid deviceId, SuperHumanHearingPreset preset)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "SuperHumanHearingPreset", preset.ToString()));
            return await comm.SetSuperHumanHearingPreset(pid, preset);
        }

        /// <summary>
        /// Change SuperHumanhearing level for a device
        /// </summary>
        public async Task<bool> ChangeSuperHumanHearingLevel(Guid deviceId, LevelValue level)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "SuperHumanHearingLevel", level.Value.ToString()));
            // The level is logged and sent as its raw Value, with no range check here.
            return await comm.SetSuperHumanHearingLevel(pid, level.Value);
        }

        /// <summary>
        /// Change active state of SuperHumanHeraring feature for a device
        /// </summary>
        public async Task<bool> ChangeSuperHumanHearingActiveState(Guid deviceId, ActiveState active)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "SuperHumanHearingActiveState", active.ToString()));
            return await comm.SetSuperHumanHearingActive(pid, (double)active);
        }

        /// <summary>
        /// Change to the headsets windows output volume
        /// </summary>
        /// <param name="deviceId">ID of the device</param>
        /// <param name="volumeChange">New windows volume of the render endpoint device</param>
        public async Task<bool> ChangeWindowsOutputVolumeConfiguration(Guid deviceId, LevelValue volumeChange)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "WindowsOutputVolumeConfiguration", volumeChange.Value.ToString()));
            try
            {
                // Only COM failures are turned into false and logged. Other exceptions reach the
                // caller.
                return await comm.SetWindowsDeviceOutputVolume(pid, volumeChange.Value);
            }
            catch (COMException ex)
            {
                _logger.LogError(ex, $"Error while setting Windows output volume");
                return false;
            }
        }
        /// <summary>
        /// Change the level for MicMonitoring on a device
        /// </summary>
        public async Task<bool> ChangeMicMonitorLevel(Guid deviceId, LevelValue level)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "MicMonitorLevel", level.Value.ToString()));
            // The raw level Value is forwarded unchanged; any limits are enforced by the device
            // layer.
            return await comm.SetMicMonitor(pid, level.Value);
        }

        /// <summary>
        /// Change active state of MicMonitoring on a device
        /// </summary>
        public async Task<bool> ChangeMicMonitorActiveState(Guid deviceId, ActiveState active)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "MicMonitorActiveState", active.ToString()));
            // Unlike the other setters, no pid is passed. Any value other than Active is sent as
            // false.
            return await comm.SetMicMonitorActive(active == ActiveState.Active ? true : false);
        }

        /// <summary>
        /// Change ChannelMix for a device
        /// </summary>
        public async Task<bool> ChangeChannelMixLevel(Guid deviceId, LevelValue level)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "ChannelMixLevel", level.Value.ToString()));
            return await comm.SetChannelMix(pid, level.Value);
        }

        /// <summary>
        /// Change GameDialog level for a device
        /// </summary>
        public async Task<bool> ChangeGameDialogLevel(Guid deviceId, LevelValue level)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "GameDialogLevel", level.Value.ToString()));
            return await comm.SetGameDialogieBoostLevel(pid, level.Value);
        }

        /// <summary>
        /// Change active state of Gamedialog feature for a device
        /// </summary>
        public async Task<bool> ChangeGameDialogActiveState(Guid deviceId, ActiveState active)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "GameDialogActiveState", active.ToString()));
            return await comm.SetGameDialogueBoost(pid, (double)active);
        }

        /// <summary>
        /// Change NoiseGate level for a device
        /// </summary>
        public async Task<bool> ChangeNoiseGateLevel(Guid deviceId, LevelValue level)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "NoiseGateLevel", level.Value.ToString()));
            return await comm.SetNoiseGateLevel(pid, level.Value);
        }

        /// <summary>
        /// Change active state of NoiseGate feature for a device
        /// </summary>
        public async Task<bool> ChangeNoiseGateActiveState(Guid deviceId, ActiveState active)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "NoiseGateActiveState", active.ToString()));
            return await comm.SetNoiseGateOnOff(pid, (double)active);
        }

        /// <summary>
        /// Change the headsets windows input volume
        /// </summary>
        public async Task<bool> ChangeWindowsInputVolumeConfiguration(Guid deviceId, LevelValue volumeChange)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "WindowsInputVolumeConfiguration", volumeChange.Value.ToString()));
            try
            {
                // As with output volume, only COMException is mapped to false and logged.
                return await comm.SetWindowsDeviceInputVolume(pid, volumeChange.Value);
            }
            catch (COMException ex)
            {
                _logger.LogError(ex, $"Error while setting Windows Input volume");
                return false;
            }
        }

        /// <summary>
        /// Change the headsets windows output mute state
        /// </summary>
        public async Task<bool> ChangeWindowsOutputMuteConfiguration(Guid deviceId, MuteState muteState)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "WindowsOutputMuteConfiguration", muteState.ToString()));
            try
            {
                // The device call takes "muted" as true, so Muted is sent as true and Unmuted as
                // false.
                return await comm.SetWindowsDeviceOutputMute(pid, muteState == MuteState.Muted);
            }
            catch (COMException ex)
            {
                _logger.LogError(ex, $"Error while setting Windows output mute");
                return false;
            }
        }
        
        /// <summary>
        /// Change the headsets windows input mute state
        /// </summary>
        public async Task<bool> ChangeWindowsInputMuteConfiguration(Guid deviceId, MuteState muteState)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "WindowsInputMuteConfiguration", muteState.ToString()));
            try
            {
                // Muted is sent as true and Unmuted as false. A COM failure returns false after
                // logging.
                return await comm.SetWindowsDeviceInputMute(pid, muteState == MuteState.Muted);
            }
            catch (COMException ex)
            {
                _logger.LogError(ex, $"Error while setting Windows input mute");
                return false;
            }
        }

        /// <summary>
        /// Change Gamespatializer active state for a device
        /// </summary>
        public async Task<bool> ChangeGameSpatializerActiveState(Guid deviceId, ActiveState active)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "GameSpatializerActiveState", active.ToString()));
            return await comm.SetGameSpatializerActiveState(pid, (double)active);
        }

        /// <summary>
        /// Change active state of AutomaticStandby feature for a device
        /// </summary>
        public async Task<bool> ChangeAutomaticStandbyActiveState(Guid deviceId, ActiveState active)
        {
            // Automatic standby is not supported. This always returns false, publishes no
            // telemetry and never contacts the device, whatever the arguments.
            return await Task.Run(() =>  false);
        }

        /// <summary>
        /// Change AutomaticStandbyIlluminationEnabled state for a device
        /// </summary>
        public async Task<bool> ChangeAutomaticStandbyIlluminationEnabledState(Guid deviceId, ActiveState illuminationEnabled)
        {
            // Always false, with no telemetry or device access, like the other automatic standby
            // setters.
            return await Task.Run(() =>  false);
        }

        /// <summary>
        /// Change AutomaticStandbySensorEnabled state for a device
        /// </summary>
        public async Task<bool> ChangeAutomaticStandbySensorEnabledState(Guid deviceId, ActiveState sensorEnabled)
        {
            return await Task.Run(() =>  false);
        }

        /// <summary>
        /// Change AutomaticStandbySecButtonsEnabled state for a device
        /// </summary>
        public async Task<bool> ChangeAutomaticStandbySecButtonsEnabledState(Guid deviceId, ActiveState secButtonsEnabled)
        {
            return await Task.Run(() =>  false);
        }

        /// <summary>
        /// Change AutomaticStandbyStandbyTimer for a device
        /// </summary>
        #pragma warning disable SA1313
        public async Task<bool> ChangeAutomaticStandbyStandbyTimerState(Guid deviceId, int standbyTimer)
        {
            // Always false. The timer value is ignored.
            return await Task.Run(() =>  false);
        }
        #pragma warning restore SA1313
    }
}
