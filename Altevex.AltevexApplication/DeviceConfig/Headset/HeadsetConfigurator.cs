/*
 * Reads and changes a headset's audio settings for a device given by Guid, through an audio comm
 * object that makes the actual device and Windows endpoint calls. Every method first maps the Guid
 * to a pid, then maps the pid to that comm through IDeviceStateCollections, and keeps neither
 * result between calls. GetConfiguration queries each setting one after another and packs the
 * results into a HeadsetConfiguration made of general settings plus an equalizer. The Change
 * methods that reach the device publish a HeadsetTelemetryEvent with the setting name and new
 * value through MediatR, then forward the value to the matching comm setter and return its bool;
 * some of them map ArgumentException or COMException to false. ChangeEqActiveState also records
 * the state with the device profile service and takes the bands to send from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.Headset.Events;
using Altevex.AltevexApplication.DeviceConfig.Headset.Models;
using Altevex.AltevexApplication.DeviceConfig.Headset.Models.Configuration;
using Altevex.AltevexApplication.DeviceConfig.Profiles.Abstractions;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceConfiguration;
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;

namespace Altevex.AltevexApplication.DeviceConfig.Headset
{
    /// <summary>
    /// Holds no per-device state. Each call repeats the Guid-to-pid and pid-to-comm lookups, so
    /// nothing read during an earlier call is reused.
    /// </summary>
    public class HeadsetConfigurator : IHeadsetConfigurator
    {
        /// <summary>
        /// Source of the two lookups every method starts with: device Guid to pid, then pid to the
        /// audio comm that talks to the headset. Unlike the other fields it is not readonly,
        /// although only the constructor assigns it.
        /// </summary>
        private IDeviceStateCollections _deviceStateCollections;
        /// <summary>
        /// Used only to publish HeadsetTelemetryEvent notifications. Each setter awaits the publish
        /// before writing to the device, so the event goes out even when the write then returns
        /// false or throws.
        /// </summary>
        private readonly IMediator _mediator;
        /// <summary>
        /// Records missing Windows endpoints, the NullReferenceException that GetConfiguration
        /// rethrows, and the COMExceptions caught by the Windows volume and mute setters.
        /// </summary>
        private readonly ILogger<HeadsetConfigurator> _logger;
        /// <summary>
        /// Used only by ChangeEqActiveState, to store the equalizer on/off state in the active
        /// device profile and to read that profile's bands.
        /// </summary>
        private readonly IDeviceProfileHttpClient _deviceProfileHttpClient;

        /// <summary>
        /// Stores the injected services without checking them. A null argument only shows up when a
        /// method first uses that field.
        /// </summary>
        public HeadsetConfigurator(IDeviceStateCollections deviceStateColections,
            IMediator mediator,
            ILogger<HeadsetConfigurator> logger,
            IDeviceProfileHttpClient deviceProfileHttpClient)
        {
            _deviceStateCollections = deviceStateColections;
            _mediator = mediator;
            _logger = logger;
            _deviceProfileHttpClient = deviceProfileHttpClient;
        }

        /// <summary>
        /// Get all configuration settings of a device
        /// </summary>
        public async Task<HeadsetConfiguration> GetConfiguration(Guid deviceId)
        {
            // The pid resolved here selects the audio comm that every read below goes to.
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            // The comm is looked up by pid, not by Guid, so the pid lookup must finish first.
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            // This runs before the try block. If the lookup returned a null comm, the
            // NullReferenceException thrown here is not logged by the catch below.
            if (string.IsNullOrEmpty(comm.RenderId))
            {
                _logger.LogError($"Windows Render endpoint for device with Guid {deviceId} could not be found");
            }
            // Render and capture are checked separately, so a device missing both endpoints
            // produces two error entries. Neither check stops the read that follows.
            if (string.IsNullOrEmpty(comm.CaptureId))
            {
                _logger.LogError($"Windows Capture endpoint for device with Guid {deviceId} could not be found");
            }

            // Each getter in the initializer is awaited in the order written, so the device is
            // queried one value at a time. The first exception ends the whole read, and no partial
            // configuration is returned.
            try
            {
                bool isActive = false;
                // Only the mute flags are converted, from bool to MuteState. Every other value is
                // stored exactly as the comm returns it, with no range or default handling here.
                var headsetSettings = new GeneralHeadsetConfiguration()
                {
                    Audio3DConfiguration = new (
                        await comm.Get3DAudioActiveState(),
                        await comm.Get3DAudioPreset()),
                    AutomaticStandbyConfiguration = new ()
                    {
                        Active = isActive
                    },
                    ChannelMixConfiguration = new ()
                    {
                        Level = await comm.GetChannelMix(),
                    },
                    GameDialogLevelConfiguration = new ()
                    {
                        Active = await comm.GetGameDialogueBoost(),
                        Level = await comm.GetGameDialogueBoostLevel(),
                    },
                    GameSpatializerConfiguration = new ()
                    {
                        Active = await comm.GetGameSpatializerActiveState(),
                    },
                    NoiseGateThresholdConfiguration = new ()
                    {
                        Active = await comm.GetNoiseGateOnOff(),
                        Level = await comm.GetNoiseGateLevel(),
                    },
                    PowerSavingConfiguration = new ()
                    {
                        Active = isActive,
                    },
                    SuperHumanHearingConfiguration = new (
                        await comm.GetSuperHumanHearingActive(),
                        await comm.GetSuperHumanHearingLevel(),
                        await comm.GetSuperHumanHearing()),
                    VariableMicMonitoringConfiguration = new (
                        await comm.GetMicMonitorActive(),
                        await comm.GetMicMonitor()),
                    VolumeConfiguration = new ()
                    {
                        // The audio layer reads "muted" as true, as its setters take it.
                        InputMute = await comm.GetWindowsDeviceInputMute() ? MuteState.Muted : MuteState.Unmuted,
                        InputVolume = await comm.GetWindowsDeviceInputVolume(),
                        OutputMute = await comm.GetWindowsDeviceOutputMute() ? MuteState.Muted : MuteState.Unmuted,
                        OutputVolume = await comm.GetWindowsDeviceOutputVolume(),
                    },
                };
                // The equalizer holds the output EQ bands in band order with the bass and treble
                // boost settings.
                var equalizer = EqualizerConfiguration.FromDeviceConfigurationValues(await comm.GetOutputEQ(),
                    new SoundBoostConfiguration
                    {
                        IsBassBoostEnabled = await comm.GetBassBoostOnOff(),
                        BassBoostLevel = await comm.GetBassBoostLevel(),
                        IsTrebleBoosEnabled = await comm.GetTrebleBoostOnOff(),
                        TrebleBoostLevel = await comm.GetTrebleBoostLevel(),
                    });
                // The general settings and the equalizer are combined only after both have been
                // read completely.
                return new HeadsetConfiguration(headsetSettings, equalizer);
            }
            catch (NullReferenceException ex)
            {
                // Only NullReferenceException is logged here. It is rethrown with a bare throw,
                // which keeps the original stack trace; every other exception type passes through
                // without a log entry.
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
            // Same two-step lookup that every device-facing setter uses: Guid to pid, then pid to
            // comm.
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            // The telemetry key is the pid formatted by PidConverter, and the payload is the
            // preset's enum name. The event is awaited before the device write.
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "3DAudioPreset", change.ToString()));
            // Returns the comm's own result. No exception is caught here, so any failure reaches
            // the caller.
            return await comm.Set3DAudioPreset(change);
        }

        /// <summary>
        /// Change 3D audio configuration
        /// </summary>
        public async Task<bool> Change3DAudioActiveState(Guid deviceId, ActiveState active)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "3DAudioActiveState", active.ToString()));
            // The ActiveState value is sent as its numeric enum value, so the device side depends
            // on the enum's underlying numbers. The same cast is used by the other active-state
            // setters whose device call takes a double.
            return await comm.Set3DAudioActiveState((double)active);
        }

        /// <summary>
        /// Change Eq configuration of the microphone
        /// </summary>
        public async Task<bool> ChangeMicrophoneEqConfiguration(Guid deviceId, double[] eqBands)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            // The bands are joined with ';' for the telemetry payload, so {3, -2, 0} becomes
            // "3;-2;0". A null array throws here, before the try block and before the device is
            // touched.
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "MicrophoneEqConfiguration",
                string.Join(';', eqBands)));
            try
            {
                // An ArgumentException from the comm is reported as false instead of propagating.
                // ArgumentNullException and ArgumentOutOfRangeException derive from it, so they
                // are mapped to false as well.
                return await comm.SetMicEq(eqBands);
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
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            // For band 3 with value -2 the payload reads "Band: 3, Value:-2".
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "OutputEqConfiguration", $"Band: {config.Band}, Value:{config.Value}"));
            try
            {
                // Writes a single band through the two-argument overload; an ArgumentException is
                // mapped to false as in the other EQ setters.
                return await comm.SetOutputEQ(config.Band, config.Value);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Change all Eq bands configuration for device
        /// </summary>
        public async Task<bool> ChangeAllOutputEqConfiguration(Guid deviceId, IEnumerable<OutputEqConfiguration> config)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            // The telemetry payload keeps the caller's order, while the device write below sorts
            // by band. config is enumerated once for each.
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "AllOutputEqConfiguration", string.Join(", ", config.Select(x => $"Band: {x.Band} Value: {x.Value}"))));
            try
            {
                // Bands are sorted in ascending order and only their values are sent, so array
                // position replaces the band number: bands {2:-1, 0:3, 1:0} become [3, 0, -1].
                // Gaps and duplicates are not checked. With only bands 0 and 2 the array is [v0,
                // v2], and duplicate bands both stay, in input order.
                return await comm.SetOutputEQ(config.OrderBy(x => x.Band).Select(x => x.Value).ToArray());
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
            // The payload is the preset's enum name. The preset is handed to the comm as the enum
            // itself, not cast to a number.
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "SuperHumanHearingPreset", preset.ToString()));
            return await comm.SetSuperHumanHearingPreset(preset);
        }

        /// <summary>
        /// Change SuperHumanhearing level for a device
        /// </summary>
        public async Task<bool> ChangeSuperHumanHearingLevel(Guid deviceId, LevelValue level)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            // The value in LevelValue.Value is both reported and written. There is no range check
            // here, so any bounds are left to the comm.
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "SuperHumanHearingLevel", level.Value.ToString()));
            return await comm.SetSuperHumanHearingLevel(level.Value);
        }

        /// <summary>
        /// Change active state of SuperHumanHeraring feature for a device
        /// </summary>
        public async Task<bool> ChangeSuperHumanHearingActiveState(Guid deviceId, ActiveState active)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "SuperHumanHearingActiveState", active.ToString()));
            return await comm.SetSuperHumanHearingActive((double)active);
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
                // Only a COMException is caught; it is logged and turned into false. Other
                // exceptions propagate to the caller.
                return await comm.SetWindowsDeviceOutputVolume(volumeChange.Value);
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
            // There is no try block here, so any exception from the comm reaches the caller.
            return await comm.SetMicMonitor(level.Value);
        }

        /// <summary>
        /// Change active state of MicMonitoring on a device
        /// </summary>
        public async Task<bool> ChangeMicMonitorActiveState(Guid deviceId, ActiveState active)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "MicMonitorActiveState", active.ToString()));
            // Any value other than Active is sent as false.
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
            // The level is forwarded unchanged; no bounds or rounding are applied in this class.
            return await comm.SetChannelMix(level.Value);
        }

        /// <summary>
        /// Change GameDialog level for a device
        /// </summary>
        public async Task<bool> ChangeGameDialogLevel(Guid deviceId, LevelValue level)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "GameDialogLevel", level.Value.ToString()));
            return await comm.SetGameDialogueBoostLevel(level.Value);
        }

        /// <summary>
        /// Change active state of Gamedialog feature for a device
        /// </summary>
        public async Task<bool> ChangeGameDialogActiveState(Guid deviceId, ActiveState active)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "GameDialogActiveState", active.ToString()));
            // GameDialogueBoost takes a double, like the 3D audio and SuperHumanHearing switches.
            // The noise gate, bass, treble and game spatializer switches take a bool instead.
            return await comm.SetGameDialogueBoost((double)active);
        }

        /// <summary>
        /// Change NoiseGate level for a device
        /// </summary>
        public async Task<bool> ChangeNoiseGateLevel(Guid deviceId, LevelValue level)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "NoiseGateLevel", level.Value.ToString()));
            return await comm.SetNoiseGateLevel(level.Value);
        }

        /// <summary>
        /// Change active state of NoiseGate feature for a device
        /// </summary>
        public async Task<bool> ChangeNoiseGateActiveState(Guid deviceId, ActiveState active)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "NoiseGateActiveState", active.ToString()));
            // Same mapping as the other boolean switches: only ActiveState.Active turns the gate
            // on.
            return await comm.SetNoiseGateOnOff(active == ActiveState.Active);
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
                // Same COMException handling as the output volume setter: logged, then reported as
                // false.
                return await comm.SetWindowsDeviceInputVolume(volumeChange.Value);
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
                // MuteState.Muted maps to true; every other MuteState value sends false and
                // unmutes the endpoint.
                return await comm.SetWindowsDeviceOutputMute(muteState == MuteState.Muted);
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
                // Mirrors the output mute mapping: only Muted sends true.
                return await comm.SetWindowsDeviceInputMute(muteState == MuteState.Muted);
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
            return await comm.SetGameSpatializerActiveState(active == ActiveState.Active);
        }

        /// <summary>
        /// Change active state of the output equalizer for a device. The on/off state is kept in
        /// the device's active profile. The audio layer has no equalizer switch (GetConfiguration
        /// reads an equalizer with a non-flat band as active), so an inactive equalizer is sent as
        /// flat bands and an active one as the bands of the active profile.
        /// </summary>
        public async Task<bool> ChangeEqActiveState(Guid deviceId, bool isActive)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            // bool.ToString makes the payload "True" or "False".
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "EqActiveState", isActive.ToString()));
            // The profile is updated before the bands are written. The stored state therefore
            // changes even if the device write later returns false or throws, and a failure of
            // this HTTP call stops the method before the device is touched.
            await _deviceProfileHttpClient.UpdateEqualizerActiveState(PidConverter.PidIntToString(pid, true), isActive);
            // When the equalizer is active, the active profile's bands are sorted by key and their
            // gain values are sent in that order, so keys {1:-2, 0:4} give [4, -2]. When it is
            // inactive, a zero-filled array as long as the current output EQ is sent, so a 10-band
            // EQ receives ten 0.0 values and the band count stays the same. The active branch
            // fetches the profile after the update above.
            var bands = isActive
                ? (await _deviceProfileHttpClient.GetActiveDeviceProfile(PidConverter.PidIntToString(pid, true))).Equalizer.Bands.OrderBy(x => x.Key).Select(x => x.Value.GainValue).ToArray()
                : new double[(await comm.GetOutputEQ()).Length];
            try
            {
                // Only an ArgumentException from this write is mapped to false. Failures of the
                // HTTP calls or of the GetOutputEQ read above propagate.
                return await comm.SetOutputEQ(bands);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Change active state of BassBoost for a device
        /// </summary>
        public async Task<bool> ChangeBassBoostActiveState(Guid deviceId, ActiveState active)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "BassBoostActiveState", active.ToString()));
            // Only ActiveState.Active enables the boost; the level stays as it is.
            return await comm.SetBassBoostOnOff(active == ActiveState.Active);
        }

        /// <summary>
        /// Change BassBoost level for a device
        /// </summary>
        public async Task<bool> ChangeBassBoostLevel(Guid deviceId, LevelValue level)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "BassBoostLevel", level.Value.ToString()));
            // Only the level is sent. This method changes no on/off switch, and the level is not
            // range-checked here.
            return await comm.SetBassBoostLevel(level.Value);
        }

        /// <summary>
        /// Change active state of TrebleBoost for a device
        /// </summary>
        public async Task<bool> ChangeTrebleBoostActiveState(Guid deviceId, ActiveState active)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "TrebleBoostActiveState", active.ToString()));
            // Mirrors the bass boost switch: only ActiveState.Active sends true.
            return await comm.SetTrebleBoostOnOff(active == ActiveState.Active);
        }

        /// <summary>
        /// Change TrebleBoost level for a device
        /// </summary>
        public async Task<bool> ChangeTrebleBoostLevel(Guid deviceId, LevelValue level)
        {
            int pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            var comm = await _deviceStateCollections.GetAudioCommForPid(pid);
            await _mediator.Publish(HeadsetTelemetryEvent.Create(PidConverter.PidIntToString(pid, true), "TrebleBoostLevel", level.Value.ToString()));
            // Like the other level setters it has no try block, so exceptions from the comm reach
            // the caller.
            return await comm.SetTrebleBoostLevel(level.Value);
        }

        /// <summary>
        /// Change active state of AutomaticStandby feature for a device
        /// </summary>
        public async Task<bool> ChangeAutomaticStandbyActiveState(Guid deviceId, ActiveState active)
        {
            return await Task.Run(() =>  false);
        }

        /// <summary>
        /// Change AutomaticStandbyIlluminationEnabled state for a device
        /// </summary>
        public async Task<bool> ChangeAutomaticStandbyIlluminationEnabledState(Guid deviceId, ActiveState illuminationEnabled)
        {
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
            return await Task.Run(() =>  false);
        }
        #pragma warning restore SA1313
    }
}
