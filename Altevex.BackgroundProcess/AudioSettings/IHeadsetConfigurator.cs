/*
 * Declares headset audio settings that are changed per device PID, with each change answered
 * asynchronously by a bool. It covers 3D audio, input and output equalizers, super human hearing,
 * Windows input and output volume and mute, channel mix, game dialog, noise gate, game
 * spatializer, mic monitor, and bass and treble boost.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Altevex.SharedCore;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities.DeviceConfiguration;
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;

namespace Altevex.BackgroundProcess.AudioSettings
{
    public interface IHeadsetConfigurator
    {
        Task<bool> Change3DAudioPreset(string devicePid, Waves3DAudioPreset change);
        /// <summary>
        /// Active states are not uniform: 3D audio and game dialog take the ActiveState type, most
        /// other features take a plain bool, and Windows mute takes MuteState.
        /// </summary>
        Task<bool> Change3DAudioActiveState(string devicePid, ActiveState active);
        /// <summary>
        /// The microphone equalizer takes raw band values as doubles, while the output equalizer
        /// takes a single OutputEqConfiguration or a sequence of EqualizerBand.
        /// </summary>
        Task<bool> ChangeMicrophoneEqConfiguration(string devicePid, double[] eqBands);
        Task<bool> ChangeSingleOutputEqConfiguration(string devicePid, OutputEqConfiguration config);
        Task<bool> ChangeEqActiveState(string devicePid, bool isActive);
        Task<bool> ChangeAllOutputEqConfiguration(string devicePid, IEnumerable<EqualizerBand> config);
        Task<bool> ChangeSuperHumanHearingPreset(string devicePid, SuperHumanHearingPreset change);
        Task<bool> ChangeSuperHumanHearingLevel(string devicePid, double level);
        Task<bool> ChangeSuperHumanHearingActiveState(string devicePid, bool active);
        /// <summary>
        /// The volume argument is named a change, and the interface does not show whether it is
        /// absolute or relative.
        /// </summary>
        Task<bool> ChangeWindowsOutputVolumeConfiguration(string devicePid, double volumeChange);
        Task<bool> ChangeWindowsInputVolumeConfiguration(string devicePid, double volumeChange);
        Task<bool> ChangeWindowsOutputMuteConfiguration(string devicePid, MuteState muteState);
        Task<bool> ChangeWindowsInputMuteConfiguration(string devicePid, MuteState muteState);
        Task<bool> ChangeChannelMixLevel(string devicePid, double change);
        Task<bool> ChangeGameDialogLevel(string devicePid, double change);
        Task<bool> ChangeGameDialogActiveState(string devicePid, ActiveState active);
        Task<bool> ChangeNoiseGateLevel(string devicePid, double change);
        Task<bool> ChangeNoiseGateActiveState(string devicePid, bool active);
        Task<bool> ChangeGameSpatializerActiveState(string devicePid, bool active);
        Task<bool> ChangeMicMonitorLevel(string devicePid, double level);
        Task<bool> ChangeMicMonitorActiveState(string devicePid, bool active);
        Task<bool> ChangeBassBoostActiveState(string devicePid, bool isActive);
        Task<bool> ChangeBassBoostLevel(string devicePid, double level);
        Task<bool> ChangeTrebleBoostActiveState(string devicePid, bool isActive);
        Task<bool> ChangeTrebleBoostLevel(string devicePid, double level);
    }
}
