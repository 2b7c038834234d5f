/*
 * Reads and changes a headset's audio settings by device Guid. GetConfiguration returns the whole
 * HeadsetConfiguration. Each Change method alters one setting and returns a bool outcome. Most
 * features pair an ActiveState switch with a LevelValue or a preset. Windows volume and mute are
 * set separately for output and input.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Altevex.AltevexApplication.DeviceConfig.Headset.Models;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceConfiguration;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;

namespace Altevex.AltevexApplication.DeviceConfig.Headset;

public interface IHeadsetConfigurator
{
    Task<HeadsetConfiguration> GetConfiguration(Guid deviceId);
    Task<bool> Change3DAudioPreset(Guid deviceID, Waves3DAudioPreset change);
    Task<bool> Change3DAudioActiveState(Guid deviceId, ActiveState active);
    /// <summary>
    /// Microphone EQ takes a raw array of band values, while the output EQ methods use
    /// OutputEqConfiguration objects.
    /// </summary>
    Task<bool> ChangeMicrophoneEqConfiguration(Guid deviceId, double[] eqBands);
    /// <summary>
    /// Changes one output EQ configuration; ChangeAllOutputEqConfiguration takes a whole sequence
    /// instead.
    /// </summary>
    Task<bool> ChangeSingleOutputEqConfiguration(Guid deviceId, OutputEqConfiguration config);
    /// <summary>
    /// The EQ switch is a plain bool, unlike the other on/off methods here, which take ActiveState.
    /// </summary>
    Task<bool> ChangeEqActiveState(Guid deviceId, bool isActive);
    Task<bool> ChangeAllOutputEqConfiguration(Guid deviceId, IEnumerable<OutputEqConfiguration> config);
    Task<bool> ChangeSuperHumanHearingPreset(Guid deviceId, SuperHumanHearingPreset change);
    Task<bool> ChangeSuperHumanHearingLevel(Guid deviceId, LevelValue level);
    Task<bool> ChangeSuperHumanHearingActiveState(Guid deviceId, ActiveState active);
    /// <summary>
    /// Volume changes use LevelValue and mute changes use MuteState, each with an output and an
    /// input variant.
    /// </summary>
    Task<bool> ChangeWindowsOutputVolumeConfiguration(Guid deviceId, LevelValue volumeChange);
    Task<bool> ChangeWindowsInputVolumeConfiguration(Guid deviceId, LevelValue volumeChange);
    Task<bool> ChangeWindowsOutputMuteConfiguration(Guid deviceId, MuteState muteState);
    Task<bool> ChangeWindowsInputMuteConfiguration(Guid deviceId, MuteState muteState);
    Task<bool> ChangeChannelMixLevel(Guid deviceId, LevelValue change);
    Task<bool> ChangeGameDialogLevel(Guid deviceId, LevelValue change);
    Task<bool> ChangeGameDialogActiveState(Guid deviceId, ActiveState active);
    Task<bool> ChangeNoiseGateLevel(Guid deviceId, LevelValue change);
    Task<bool> ChangeNoiseGateActiveState(Guid deviceId, ActiveState active);
    Task<bool> ChangeGameSpatializerActiveState(Guid deviceId, ActiveState active);
    Task<bool> ChangeAutomaticStandbyActiveState(Guid deviceId, ActiveState active);
    /// <summary>
    /// The automatic standby feature has its own switch plus separate illumination, sensor and
    /// secondary-button switches, all ActiveState.
    /// </summary>
    Task<bool> ChangeAutomaticStandbyIlluminationEnabledState(Guid deviceId, ActiveState illuminationEnabled);
    Task<bool> ChangeAutomaticStandbySensorEnabledState(Guid deviceId, ActiveState sensorEnabled);
    Task<bool> ChangeAutomaticStandbySecButtonsEnabledState(Guid deviceId, ActiveState secButtonsEnabled);
    /// <summary>
    /// The standby timer is a plain int rather than a LevelValue, and this signature does not fix
    /// its unit.
    /// </summary>
    Task<bool> ChangeAutomaticStandbyStandbyTimerState(Guid deviceId, int standbyTimer);
    Task<bool> ChangeMicMonitorLevel(Guid deviceId, LevelValue level);
    Task<bool> ChangeMicMonitorActiveState(Guid deviceId, ActiveState active);
    Task<bool> ChangeBassBoostActiveState(Guid deviceId, ActiveState active);
    Task<bool> ChangeBassBoostLevel(Guid deviceId, LevelValue level);
    Task<bool> ChangeTrebleBoostActiveState(Guid deviceId, ActiveState active);
    Task<bool> ChangeTrebleBoostLevel(Guid deviceId, LevelValue level);
}
