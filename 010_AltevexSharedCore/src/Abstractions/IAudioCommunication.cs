using System;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// Audio control for one headset. It is IDisposable, so the owner must dispose it to release
    /// the device.
    /// </summary>
    public interface IAudioCommunication : IDisposable
    {
        string RenderId { get; }
        string CaptureId { get; }

        /// <summary>
        /// The callback receives an int, the new volume, the mute state and whether the change came
        /// from the headset or the microphone.
        /// </summary>
        Task<bool> Initialize(int pid, Action<int, double, bool, VolumeChangeSource> volumeChangeAction, string deviceName, int volumePartId, int mutePartId);
        Task<bool> ReinitializeWaves();
        Task<bool> SetSuperHumanHearingLevel(double level);
        Task<bool> SetSuperHumanHearingPreset(SuperHumanHearingPreset preset);
        /// <summary>
        /// Takes a double as an on/off flag, in contrast to SetBassBoostOnOff, which takes a bool.
        /// </summary>
        Task<bool> SetSuperHumanHearingActive(double active);
        Task<bool> Set3DAudioPreset(Waves3DAudioPreset preset);
        Task<bool> Set3DAudioActiveState(double active);
        Task<bool> SetOutputPreset(int presetId);
        /// <summary>
        /// The getter returns the whole band array, while the output EQ can also be set one band at
        /// a time.
        /// </summary>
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
        /// <summary>
        /// These act on the Windows device volume and mute, not on the processing settings above.
        /// </summary>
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
        /// Two overloads: one sets a single band by index, the other sets all bands at once.
        /// </summary>
        Task<bool> SetOutputEQ(int band, double value);
        Task<bool> SetMicMonitorActive(bool active);
        Task<bool> GetMicMonitorActive();
        Task<bool> SetOutputEQ(double[] values);

        /// <summary>
        /// The same calls with the device pid first, as the application layer makes them. The
        /// instance already belongs to one device, so they act like the overloads above.
        /// </summary>
        Task<bool> Get3DAudioActiveState(int pid);
        Task<Waves3DAudioPreset> Get3DAudioPreset(int pid);
        Task<double> GetChannelMix(int pid);
        Task<bool> GetGameDialogueBoost(int pid);
        Task<double> GetGameDialogueBoostLevel(int pid);
        Task<bool> GetGameSpatializerActiveState(int pid);
        Task<bool> GetNoiseGateOnOff(int pid);
        Task<double> GetNoiseGateLevel(int pid);
        Task<bool> GetSuperHumanHearingActive(int pid);
        Task<double> GetSuperHumanHearingLevel(int pid);
        Task<SuperHumanHearingPreset> GetSuperHumanHearing(int pid);
        Task<double> GetMicMonitor(int pid);
        Task<bool> GetWindowsDeviceInputMute(int pid);
        Task<double> GetWindowsDeviceInputVolume(int pid);
        Task<bool> GetWindowsDeviceOutputMute(int pid);
        Task<double> GetWindowsDeviceOutputVolume(int pid);
        Task<double[]> GetOutputEQ(int pid);
        Task<bool> Set3DAudioPreset(int pid, Waves3DAudioPreset preset);
        Task<bool> Set3DAudioActiveState(int pid, double active);
        Task<bool> SetMicEq(int pid, double[] eqBands);
        Task<bool> SetOutputEQ(int pid, int band, double value);
        Task<bool> SetOutputEQ(int pid, double[] values);
        Task<bool> SetSuperHumanHearingPreset(int pid, SuperHumanHearingPreset preset);
        Task<bool> SetSuperHumanHearingLevel(int pid, double level);
        Task<bool> SetSuperHumanHearingActive(int pid, double active);
        Task<bool> SetWindowsDeviceOutputVolume(int pid, double volume);
        Task<bool> SetWindowsDeviceInputVolume(int pid, double volume);
        Task<bool> SetWindowsDeviceOutputMute(int pid, bool mute);
        Task<bool> SetWindowsDeviceInputMute(int pid, bool mute);
        Task<bool> SetMicMonitor(int pid, double micMonitorLevel);
        Task<bool> SetChannelMix(int pid, double value);
        Task<bool> SetGameDialogueBoost(int pid, double active);
        /// <summary>
        /// Spelled as the Waves layer spells it.
        /// </summary>
        Task<bool> SetGameDialogieBoostLevel(int pid, double level);
        Task<bool> SetNoiseGateLevel(int pid, double value);
        /// <summary>
        /// These two take the active state as a number, 1 for on and 0 for off, like the other
        /// on/off setters in this group.
        /// </summary>
        Task<bool> SetNoiseGateOnOff(int pid, double active);
        Task<bool> SetGameSpatializerActiveState(int pid, double active);
    }
}
