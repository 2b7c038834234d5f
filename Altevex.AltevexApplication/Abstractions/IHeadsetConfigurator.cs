/*
 * Headset settings API keyed by device Guid: one read of the full HeadsetConfiguration, plus one
 * change method per setting. Each change returns a Task<bool>, so the caller learns whether that
 * single change succeeded. On/off settings take ActiveState, level settings take LevelValue, and
 * mute settings take MuteState.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Altevex.AltevexApplication.ConfigureDevice;
using Altevex.AltevexApplication.ConfigureDevice.HeadsetConfigurationModels;
using Altevex.SharedCore.Abstractions;

namespace Altevex.AltevexApplication.Abstractions
{
	public interface IHeadsetConfigurator
	{
		Task<HeadsetConfiguration> GetConfiguration(Guid deviceId);
		Task<bool> Change3DAudioPreset(Guid deviceID, Waves3DAudioPreset change);
		Task<bool> Change3DAudioActiveState(Guid deviceId, ActiveState active);
		/// <summary>
		/// Microphone EQ is passed as a raw array of band values, unlike output EQ, which uses
		/// OutputEqConfiguration objects.
		/// </summary>
		Task<bool> ChangeMicrophoneEqConfiguration(Guid deviceId, double[] eqBands);
		/// <summary>
		/// Changes one output EQ configuration; ChangeAllOutputEqConfiguration further down passes
		/// a whole list in one call.
		/// </summary>
		Task<bool> ChangeSingleOutputEqConfiguration(Guid deviceId, OutputEqConfiguration config);
		Task<bool> ChangeSuperHumanHearingPreset(Guid deviceId, SuperHumanHearingPreset change);
		Task<bool> ChangeSuperHumanHearingLevel(Guid deviceId, LevelValue level);
		Task<bool> ChangeSuperHumanHearingActiveState(Guid deviceId, ActiveState active);
		/// <summary>
		/// Windows volume and mute are set separately for output and input, in four methods in all.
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
		Task<bool> ChangeAutomaticStandbyIlluminationEnabledState(Guid deviceId, ActiveState illuminationEnabled);
		Task<bool> ChangeAutomaticStandbySensorEnabledState(Guid deviceId, ActiveState sensorEnabled);
		Task<bool> ChangeAutomaticStandbySecButtonsEnabledState(Guid deviceId, ActiveState secButtonsEnabled);
		/// <summary>
		/// The standby timer is a plain int, the only value among the automatic standby settings
		/// that is not an ActiveState.
		/// </summary>
		Task<bool> ChangeAutomaticStandbyStandbyTimerState(Guid deviceId, int standbyTimer);
		Task<bool> ChangeMicMonitorLevel(Guid deviceId, LevelValue level);
		Task<bool> ChangeMicMonitorActiveState(Guid deviceId, ActiveState active);
		Task<bool> ChangeAllOutputEqConfiguration(Guid deviceId, List<OutputEqConfiguration> config);
	}
}
