/*
 * Each setter turns a headset setting change for one device pid into a single call on that
 * device's audio communication object. Only the equalizer and Windows endpoint setters catch
 * errors. The equalizer setters turn an ArgumentException into false. The Windows volume and mute
 * setters log a COMException and return false. Every other exception, including any from
 * GetOrCreate, reaches the caller. Where a setting arrives as an enum or bool, it is converted to
 * the form the audio layer takes before it is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities.DeviceConfiguration;
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;

namespace Altevex.BackgroundProcess.AudioSettings.Services
{
    /// <summary>
    /// Applies headset audio settings through the audio communication of the device with the
    /// given pid. Every call asks the audio device handler for that communication again, so
    /// nothing device-specific is kept here. Setters return the audio layer's result.
    /// </summary>
    public class HeadsetConfigurator : IHeadsetConfigurator
    {
        /// <summary>
        /// GetOrCreate is awaited before any try block in this class, so a failure to get the
        /// communication object is never turned into false.
        /// </summary>
        private readonly IAudioDeviceHandler _audioDeviceHandler;
        /// <summary>
        /// Used only by the four Windows volume and mute setters.
        /// </summary>
        private readonly ILogger<HeadsetConfigurator> _logger;

        /// <summary>
        /// Both dependencies are only stored here; nothing is sent to a device until a setter is
        /// called.
        /// </summary>
        public HeadsetConfigurator(IAudioDeviceHandler audioDeviceHandler, ILogger<HeadsetConfigurator> logger)
        {
            _audioDeviceHandler = audioDeviceHandler;
            _logger = logger;
        }

        public async Task<bool> Change3DAudioPreset(string devicePid, Waves3DAudioPreset change)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // The preset enum is passed unchanged and there is no error handling, so exceptions
            // from the audio layer propagate.
            return await comm.Set3DAudioPreset(change);
        }

        /// <summary>
        /// The active state is sent as its number (Inactive 0, Active 1), as the other
        /// active-state setters taking an ActiveState do.
        /// </summary>
        public async Task<bool> Change3DAudioActiveState(string devicePid, ActiveState active)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            return await comm.Set3DAudioActiveState((double)active);
        }

        public async Task<bool> ChangeMicrophoneEqConfiguration(string devicePid, double[] eqBands)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // An ArgumentException from SetMicEq is reported as false; any other exception reaches
            // the caller.
            try
            {
                return await comm.SetMicEq(eqBands);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Only the given band is sent; the other bands stay as they are on the device.
        /// </summary>
        public async Task<bool> ChangeSingleOutputEqConfiguration(string devicePid, OutputEqConfiguration config)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            try
            {
                // Band and Value are forwarded as they are, with no range check here; the audio
                // layer decides whether the band exists.
                return await comm.SetOutputEQ(config.Band, config.Value);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// The audio layer has no equalizer switch: an inactive equalizer is sent as flat bands,
        /// as many as the device has now. An active one needs nothing sent here, its bands come
        /// with ChangeAllOutputEqConfiguration.
        /// </summary>
        public async Task<bool> ChangeEqActiveState(string devicePid, bool isActive)
        {
            // Activation returns true without getting the communication object, so it succeeds
            // even for a pid the handler could not serve.
            if (isActive)
            {
                return true;
            }

            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // The band count is read from the device first; a device reporting five bands is sent
            // new double[5], five zeros. GetOutputEQ runs outside the try, so its exceptions
            // propagate.
            var bandCount = (await comm.GetOutputEQ()).Length;
            try
            {
                return await comm.SetOutputEQ(new double[bandCount]);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// The bands are sent in band order as one array; the band numbers themselves are not sent.
        /// </summary>
        public async Task<bool> ChangeAllOutputEqConfiguration(string devicePid, IEnumerable<EqualizerBand> config)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            try
            {
                // Example: bands (index 2, gain 3), (0, -1), (1, 0.5) are sent as [-1, 0.5, 3].
                // Gaps in the indices are not filled, so indices 0, 2 and 5 still give three
                // values. Duplicate indices are both kept, in input order, because OrderBy is
                // stable. A null config makes OrderBy throw ArgumentNullException, which this
                // catch turns into false.
                return await comm.SetOutputEQ(config.OrderBy(x => x.BandIndex).Select(x => x.GainValue).ToArray());
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        public async Task<bool> ChangeSuperHumanHearingPreset(string devicePid, SuperHumanHearingPreset change)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // Passed unchanged, with no error handling.
            return await comm.SetSuperHumanHearingPreset(change);
        }

        public async Task<bool> ChangeSuperHumanHearingLevel(string devicePid, double level)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // The level is forwarded without a range check; the valid range is the audio layer's.
            return await comm.SetSuperHumanHearingLevel(level);
        }

        public async Task<bool> ChangeSuperHumanHearingActiveState(string devicePid, bool active)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // Sent as 1.0 or 0.0, whereas the noise gate, mic monitor, spatializer and boost
            // switches pass the bool directly.
            return await comm.SetSuperHumanHearingActive(active ? 1d : 0d);
        }

        /// <summary>
        /// Only COM failures of the Windows endpoint are logged and turned into false.
        /// </summary>
        public async Task<bool> ChangeWindowsOutputVolumeConfiguration(string devicePid, double volumeChange)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            try
            {
                // Any exception other than COMException propagates without being logged.
                return await comm.SetWindowsDeviceOutputVolume(volumeChange);
            }
            catch (COMException ex)
            {
                _logger.LogError(ex, "Error while setting Windows output volume");
                return false;
            }
        }

        public async Task<bool> ChangeWindowsInputVolumeConfiguration(string devicePid, double volumeChange)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            try
            {
                // Same handling as the output volume: only a COMException is logged and turned
                // into false.
                return await comm.SetWindowsDeviceInputVolume(volumeChange);
            }
            catch (COMException ex)
            {
                _logger.LogError(ex, "Error while setting Windows input volume");
                return false;
            }
        }

        /// <summary>
        /// The audio layer takes "muted" as true.
        /// </summary>
        public async Task<bool> ChangeWindowsOutputMuteConfiguration(string devicePid, MuteState muteState)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            try
            {
                // Any MuteState other than Muted is sent as false, that is unmuted.
                return await comm.SetWindowsDeviceOutputMute(muteState == MuteState.Muted);
            }
            catch (COMException ex)
            {
                _logger.LogError(ex, "Error while setting Windows output mute");
                return false;
            }
        }

        public async Task<bool> ChangeWindowsInputMuteConfiguration(string devicePid, MuteState muteState)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            try
            {
                // Same mapping as the output mute: only MuteState.Muted sends true.
                return await comm.SetWindowsDeviceInputMute(muteState == MuteState.Muted);
            }
            catch (COMException ex)
            {
                _logger.LogError(ex, "Error while setting Windows input mute");
                return false;
            }
        }

        public async Task<bool> ChangeChannelMixLevel(string devicePid, double change)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // Passed unchanged, with no range check or error handling here.
            return await comm.SetChannelMix(change);
        }

        public async Task<bool> ChangeGameDialogLevel(string devicePid, double change)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // The dialog level goes to the dialogue boost level setter, which is separate from the
            // on/off switch below.
            return await comm.SetGameDialogueBoostLevel(change);
        }

        public async Task<bool> ChangeGameDialogActiveState(string devicePid, ActiveState active)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // Same enum-to-number cast as Change3DAudioActiveState.
            return await comm.SetGameDialogueBoost((double)active);
        }

        public async Task<bool> ChangeNoiseGateLevel(string devicePid, double change)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // Passed unchanged, with no error handling.
            return await comm.SetNoiseGateLevel(change);
        }

        public async Task<bool> ChangeNoiseGateActiveState(string devicePid, bool active)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // The bool goes straight to the on/off setter, with no numeric conversion.
            return await comm.SetNoiseGateOnOff(active);
        }

        public async Task<bool> ChangeGameSpatializerActiveState(string devicePid, bool active)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // The bool is passed directly, and exceptions propagate.
            return await comm.SetGameSpatializerActiveState(active);
        }

        public async Task<bool> ChangeMicMonitorLevel(string devicePid, double level)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // The level is forwarded without a range check.
            return await comm.SetMicMonitor(level);
        }

        public async Task<bool> ChangeMicMonitorActiveState(string devicePid, bool active)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // Takes a bool, unlike the super human hearing switch, which is sent as a number.
            return await comm.SetMicMonitorActive(active);
        }

        public async Task<bool> ChangeBassBoostActiveState(string devicePid, bool isActive)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // The bass boost switch and level are set by separate calls, so one can change without
            // the other.
            return await comm.SetBassBoostOnOff(isActive);
        }

        public async Task<bool> ChangeBassBoostLevel(string devicePid, double level)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // Passed unchanged, with no error handling.
            return await comm.SetBassBoostLevel(level);
        }

        public async Task<bool> ChangeTrebleBoostActiveState(string devicePid, bool isActive)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // The treble boost switch and level are set by separate calls, as for bass boost.
            return await comm.SetTrebleBoostOnOff(isActive);
        }

        public async Task<bool> ChangeTrebleBoostLevel(string devicePid, double level)
        {
            var comm = await _audioDeviceHandler.GetOrCreate(devicePid);
            // Passed unchanged; exceptions from the audio layer reach the caller.
            return await comm.SetTrebleBoostLevel(level);
        }
    }
}
