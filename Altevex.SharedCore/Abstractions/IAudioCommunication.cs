/*
 * Contract for controlling one audio device, exposing RenderId and CaptureId strings and settings
 * for super human hearing, 3D audio, output and mic equalizers and presets, bass and treble boost,
 * channel mix, dialogue boost, noise gate, mic monitoring and Windows volume and mute. Initialize
 * takes the device PID, name, volume and mute part IDs and a volume change callback. Each setter
 * returns Task<bool>, and getters return the current value. The contract is disposable.
 */
using System;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    public interface IAudioCommunication : IDisposable
    {
        string RenderId { get; }
        string CaptureId { get; }

        /// <summary>
        /// The callback takes (int, double, bool, VolumeChangeSource), the same parameters as
        /// IVolumeChangeNotifier.NotifyVolumeChange (pid, volume, mute status, source), so that
        /// method can be passed as it is.
        /// </summary>
        Task<bool> Initialize(int pid, Action<int, double, bool, VolumeChangeSource> volumeChangeAction, string deviceName, int volumePartId, int mutePartId);
        Task<bool> ReinitializeWaves();
        Task<bool> SetSuperHumanHearingLevel(double level);
        Task<bool> SetSuperHumanHearingPreset(SuperHumanHearingPreset preset);
        /// <summary>
        /// Active states for super human hearing, 3D audio and game dialogue boost are set as
        /// double but read back as bool.
        /// </summary>
        Task<bool> SetSuperHumanHearingActive(double active);
        Task<bool> Set3DAudioPreset(Waves3DAudioPreset preset);
        Task<bool> Set3DAudioActiveState(double active);
        Task<bool> SetOutputPreset(int presetId);
        Task<bool> SetMicEq(double[] eqBands);
        Task<bool> SetMicPreset(int presetId);
        Task<bool> SetBassBoostOnOff(bool isActive);
        Task<bool> SetBassBoostLevel(double level);
        Task<bool> SetTrebleBoostOnOff(bool isActive);
        Task<bool> SetTrebleBoostLevel(double level);
        Task<SuperHumanHearingPreset> GetSuperHumanHearing();
        Task<bool> GetSuperHumanHearingActive();
        Task<double> GetSuperHumanHearingLevel();
        Task<Waves3DAudioPreset> Get3DAudioPreset();
        Task<bool> Get3DAudioActiveState();
        Task<double[]> GetOutputEQ();
        /// <summary>
        /// Output and mic presets are set as int IDs but read back as double.
        /// </summary>
        Task<double> GetOutputPreset();
        Task<double[]> GetMicEq();
        Task<double> GetMicPreset();
        Task<bool> GetBassBoostOnOff();
        Task<double> GetBassBoostLevel();
        Task<bool> GetTrebleBoostOnOff();
        Task<double> GetTrebleBoostLevel();
        Task<bool> SetChannelMix(double value);
        Task<double> GetChannelMix();
        Task<bool> SetGameDialogueBoost(double active);
        Task<bool> SetGameDialogueBoostLevel(double level);
        Task<bool> GetGameDialogueBoost();
        Task<double> GetGameDialogueBoostLevel();
        Task<bool> SetNoiseGateOnOff(bool active);
        Task<bool> SetNoiseGateLevel(double value);
        Task<bool> GetNoiseGateOnOff();
        Task<double> GetNoiseGateLevel();
        Task<bool> SetWindowsDeviceOutputVolume(double volume);
        Task<bool> SetWindowsDeviceInputVolume(double volume);
        Task<bool> SetWindowsDeviceOutputMute(bool mute);
        Task<bool> SetWindowsDeviceInputMute(bool mute);
        Task<double> GetWindowsDeviceOutputVolume();
        Task<double> GetWindowsDeviceInputVolume();
        Task<bool> GetWindowsDeviceOutputMute();
        Task<bool> GetWindowsDeviceInputMute();
        Task<bool> SetMicMonitor(double micMonitorLevel);
        Task<double> GetMicMonitor();
        Task<bool> SetGameSpatializerActiveState(bool active);
        Task<bool> GetGameSpatializerActiveState();
        /// <summary>
        /// This overload sets one band; the array overload below sets all bands at once, matching
        /// GetOutputEQ's double array.
        /// </summary>
        Task<bool> SetOutputEQ(int band, double value);
        Task<bool> SetMicMonitorActive(bool active);
        Task<bool> GetMicMonitorActive();
        Task<bool> SetOutputEQ(double[] values);

    }
}
