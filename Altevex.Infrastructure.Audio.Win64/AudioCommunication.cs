/*
 * Gives one headset a single async settings API by routing each call to one of two backends.
 * WavesCommunication handles the effects (3D audio, EQ and presets, bass and treble boost, channel
 * mix, dialogue boost, noise gate, super human hearing, game spatializer), while
 * WindowsCommunication handles OS-level volume, mute and mic monitoring. Initialize has to run
 * before anything else. It resolves the render and capture endpoint IDs from the device name,
 * hands those IDs to the Waves side and the pid and part IDs to the Windows side, and routes
 * endpoint volume notifications back to the caller tagged with the pid. Apart from Initialize and
 * ReinitializeWaves, each method awaits one backend call and returns its result unchanged; only
 * the boost on/off setters alter their argument.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Altevex.SharedCore;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using System;
using System.Threading.Tasks;

namespace Altevex.Infrastructure.Audio.Win64
{
    public class AudioCommunication : IAudioCommunication, IDisposable
    {
        /// <summary>
        /// Null until Initialize runs. It is filled from whichever active endpoint DeviceAudioGuid
        /// matched by name, and stays null if none matched. ReinitializeWaves reuses these values
        /// rather than searching again.
        /// </summary>
        public string RenderId { get; private set; }
        public string CaptureId { get; private set; }
        /// <summary>
        /// Both backends are created once in the constructor and live as long as this object;
        /// Initialize and ReinitializeWaves configure the same instances.
        /// </summary>
        private WavesCommunication _wavesCommunication;
        private WindowsCommunication _windowsCommunication;
        private bool _useWipFeatures;
        private DeviceAudioGuid _deviceGuid;
        /// <summary>
        /// The same logger the Waves backend was given, kept so ReinitializeWaves can log the
        /// exceptions it swallows.
        /// </summary>
        private readonly ILogger<WavesCommunication> _wavesLogger;

        /// <summary>
        /// Construction only builds the backend objects; no device is looked up until Initialize.
        /// </summary>
        public AudioCommunication(
            IOptions<DeveloperModeConfiguration> devModeOptions,
            ILogger<WavesCommunication> wavesLogger)
        {
            _wavesCommunication = new WavesCommunication(wavesLogger);
            _windowsCommunication = new WindowsCommunication();
            _useWipFeatures = true;
            _wavesLogger = wavesLogger;
        }

        public async Task<bool> Initialize(int pid, Action<int, double, bool, VolumeChangeSource> volumeChangeAction, string deviceName, int volumePartId, int mutePartId)
        {
            // The lambda captures pid, so DeviceAudioGuid's three-argument callback reaches the
            // caller with four arguments. For example, an output change to 0.5 while unmuted
            // becomes (pid, 0.5, false, Output). The null-conditional call lets callers pass no
            // callback, as AudioDeviceHandler does when it has no notifier.
            _deviceGuid = new DeviceAudioGuid((vol, mute, source) => volumeChangeAction?.Invoke(pid, vol, mute, source), deviceName);
            RenderId = _deviceGuid.RenderDeviceID;
            CaptureId = _deviceGuid.CaptureDeviceID;

            // The Waves side is set up first with the endpoint IDs, then the Windows side. Both
            // are awaited before their results are combined, so a false from Waves does not skip
            // the Windows setup. Exceptions from either backend are not caught here and reach the
            // caller.
            var wavesCommInitialized = await _wavesCommunication.Initialize(RenderId, CaptureId);
            // In the default unchecked context the part IDs are cast to uint without a range
            // check, so a value such as -1 arrives as 4294967295.
            var windowsCommInitialized = await _windowsCommunication.Initialize(pid, (uint)volumePartId, (uint)mutePartId);
            return wavesCommInitialized && windowsCommInitialized;
        }

        /// <summary>
        /// Re-runs only the Waves setup with the stored endpoint IDs and leaves the Windows side
        /// and the volume subscriptions as they are. Unlike Initialize it never throws: any
        /// exception is logged and reported as false. AudioDeviceHandler calls this when a cached
        /// instance is requested under a different key than the last one it reinitialized.
        /// </summary>
        public async Task<bool> ReinitializeWaves()
        {
            try
            {
                return await _wavesCommunication.Initialize(RenderId, CaptureId);
            }
            catch (Exception ex)
            {
                _wavesLogger.LogError(ex, $"An exception occured while trying to reinitialize waves.");
                return false;
            }
        }
        public async Task<Waves3DAudioPreset> Get3DAudioPreset()
        {
            return await _wavesCommunication.Get3DAudioPreset();
        }

        public async Task<bool> Get3DAudioActiveState()
        {
            return await _wavesCommunication.Get3DAudioActiveState();
        }

        public async Task<double[]> GetMicEq()
        {
            return await _wavesCommunication.GetMicEq();
        }

        /// <summary>
        /// Mic monitor state and level are served by the Windows backend, not by Waves.
        /// </summary>
        public async Task<bool> GetMicMonitorActive()
        {
            return await _windowsCommunication.GetMicMonitorEnable();
        }

        public async Task<double> GetMicMonitor()
        {
            return await _windowsCommunication.GetMicMonitor();
        }

        public async Task<double> GetMicPreset()
        {
            return await _wavesCommunication.GetMicPresetAsync();
        }

        public async Task<double[]> GetOutputEQ()
        {
            return await _wavesCommunication.GetOutputEQ();
        }

        public async Task<double> GetOutputPreset()
        {
            return await _wavesCommunication.GetOutputPresetAsync();
        }

        public async Task<SuperHumanHearingPreset> GetSuperHumanHearing()
        {
            return await _wavesCommunication.GetSuperHumanHearing();
        }

        public async Task<double> GetSuperHumanHearingLevel()
        {
            return await _wavesCommunication.GetSuperHumanHearingLevel();
        }

        public async Task<bool> Set3DAudioPreset(Waves3DAudioPreset preset)
        {
            return await _wavesCommunication.Set3DAudioPreset(preset);
        }

        /// <summary>
        /// The active state is passed in as a double and forwarded as given, while the matching
        /// getter returns a bool.
        /// </summary>
        public async Task<bool> Set3DAudioActiveState(double active)
        {
            return await _wavesCommunication.Set3DAudioActiveState(active);
        }

        public async Task<bool> SetMicEq(double[] eqBands)
        {
            return await _wavesCommunication.SetMicEq(eqBands);
        }

        public async Task<bool> SetMicMonitorActive(bool active)
        {
            return await _windowsCommunication.SetMicMonitorEnable(active);
        }

        public async Task<bool> SetMicMonitor(double micMonitorLevel)
        {
            return await _windowsCommunication.SetMicMonitorValue(micMonitorLevel);
        }

        public async Task<bool> SetMicPreset(int presetId)
        {
            return await _wavesCommunication.SetMicPresetAsync(presetId);
        }

        public async Task<bool> SetOutputEQ(int band, double value)
        {
            return await _wavesCommunication.SetOutputEQ(band, value);
        }

        public async Task<bool> SetOutputEQ(double[] values)
        {
            return await _wavesCommunication.SetOutputEQ(values);
        }

        public async Task<bool> SetOutputPreset(int presetId)
        {
            return await _wavesCommunication.SetOutputPresetAsync(presetId);
        }

        public async Task<bool> SetSuperHumanHearingPreset(SuperHumanHearingPreset preset)
        {
            return await _wavesCommunication.SetSuperHumanHearingPreset(preset);
        }

        public async Task<bool> SetSuperHumanHearingLevel(double level)
        {
            return await _wavesCommunication.SetSuperHumanHearingLevel(level);
        }

        /// <summary>
        /// The Waves call takes a numeric flag, so true becomes 1 and false becomes 0; the treble
        /// setter below does the same.
        /// </summary>
        public async Task<bool> SetBassBoostOnOff(bool isActive)
        {
            return await _wavesCommunication.SetBassBoostOnOff(isActive ? 1 : 0);
        }

        public async Task<bool> SetBassBoostLevel(double level)
        {
            return await _wavesCommunication.SetBassBoostLevel(level);
        }

        public async Task<bool> SetTrebleBoostOnOff(bool isActive)
        {
            return await _wavesCommunication.SetTrebleBoostOnOff(isActive ? 1 : 0);
        }
        public async Task<bool> SetTrebleBoostLevel(double level)
        {
            return await _wavesCommunication.SetTrebleBoostLevel(level);
        }
        public async Task<bool> GetBassBoostOnOff()
        {
            return await _wavesCommunication.GetBassBoostOnOff();
        }
        public async Task<double> GetBassBoostLevel()
        {
            return await _wavesCommunication.GetBassBoostLevel();
        }
        public async Task<bool> GetTrebleBoostOnOff()
        {
            return await _wavesCommunication.GetTrebleBoostOnOff();
        }
        public async Task<double> GetTrebleBoostLevel()
        {
            return await _wavesCommunication.GetTrebleBoostLevel();
        }
        /// <summary>
        /// This member and the Windows-device volume and mute members further down go to the
        /// OS-level backend, separate from the Waves effect settings.
        /// </summary>
        public async Task<bool> SetWindowsDeviceOutputVolume(double volume)
        {
            return await _windowsCommunication.SetOutputVolume(volume);
        }

        public async Task<bool> SetChannelMix(double value)
        {
            return await _wavesCommunication.SetChannelMix(value);
        }

        public async Task<double> GetChannelMix()
        {
            return await _wavesCommunication.GetChannelMix();
        }

        /// <summary>
        /// The on flag is a double forwarded unchanged, while the matching getter returns a bool.
        /// </summary>
        public async Task<bool> SetGameDialogueBoost(double on)
        {
            return await _wavesCommunication.SetGameDialogueBoost(on);
        }

        public async Task<bool> SetGameDialogueBoostLevel(double level)
        {
            return await _wavesCommunication.SetGameDialogieBoostLevel(level);
        }

        public async Task<bool> GetGameDialogueBoost()
        {
            return await _wavesCommunication.GetGameDialogueBoost();
        }

        public async Task<double> GetGameDialogueBoostLevel()
        {
            return await _wavesCommunication.GetGameDialogueBoostLevel();
        }

        public async Task<bool> SetNoiseGateOnOff(bool on)
        {
            return await _wavesCommunication.SetNoiseGateOnOff(on);
        }

        public async Task<bool> SetNoiseGateLevel(double value)
        {
            return await _wavesCommunication.SetNoiseGateLevel(value);
        }

        public async Task<bool> GetNoiseGateOnOff()
        {
            return await _wavesCommunication.GetNoiseGateOnOff();
        }

        public async Task<double> GetNoiseGateLevel()
        {
            return await _wavesCommunication.GetNoiseGateLevel();
        }

        /// <summary>
        /// As with the dialogue boost, activation is set with a double and read back as a bool.
        /// </summary>
        public async Task<bool> SetSuperHumanHearingActive(double on)
        {
            return await _wavesCommunication.SetSuperHumanHearungActive(on);
        }

        public async Task<bool> GetSuperHumanHearingActive()
        {
            return await _wavesCommunication.GetSuperHumanHearingActive();
        }

        public async Task<bool> SetWindowsDeviceInputVolume(double volume)
        {
            return await _windowsCommunication.SetInputVolume(volume);
        }

        public async Task<bool> SetWindowsDeviceOutputMute(bool mute)
        {
            return await _windowsCommunication.SetOutputMute(mute);
        }

        public async Task<bool> SetWindowsDeviceInputMute(bool mute)
        {
            return await _windowsCommunication.SetInputMute(mute);
        }

        public async Task<double> GetWindowsDeviceOutputVolume()
        {
            return await _windowsCommunication.GetOutputVolume();
        }

        public async Task<double> GetWindowsDeviceInputVolume()
        {
            return await _windowsCommunication.GetInputVolume();
        }

        public async Task<bool> GetWindowsDeviceOutputMute()
        {
            return await _windowsCommunication.GetOutputMute();
        }

        public async Task<bool> GetWindowsDeviceInputMute()
        {
            return await _windowsCommunication.GetInputMute();
        }
        /// <summary>
        /// Unlike the 3D audio state, the spatializer state is set with a bool.
        /// </summary>
        public async Task<bool> SetGameSpatializerActiveState(bool active)
        {
            return await _wavesCommunication.SetGameSpatializerActiveState(active);
        }

        public async Task<bool> GetGameSpatializerActiveState()
        {
            return await _wavesCommunication.GetGameSpatializerActiveState();
        }


        public void Dispose()
        {
        }
    }
}
