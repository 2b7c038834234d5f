/*
 * Keyboard settings API keyed by device Guid: one read of the KeyboardConfiguration, plus
 * automatic standby changes that each return a bool result.
 */
using System;
using System.Threading.Tasks;
using Altevex.AltevexApplication.ConfigureDevice;
using Altevex.AltevexApplication.ConfigureDevice.KeyboardConfigurationModels;

namespace Altevex.AltevexApplication.Abstractions
{
	public interface IKeyboardConfigurator
	{
		Task<KeyboardConfiguration> GetConfiguration(Guid deviceId);
		/// <summary>
		/// Takes a bool, while ChangeAutomaticStandbyActiveState below takes an ActiveState for a
		/// setting with a similar name.
		/// </summary>
		Task<bool> ChangeAutomaticStandbySettingActive(Guid deviceID, bool change);
		Task<bool> ChangeAutomaticStandbyActiveState(Guid deviceId, ActiveState activeState);
		Task<bool> ChangeAutomaticStandbyIlluminationEnabledState(Guid deviceId, ActiveState activeState);
		Task<bool> ChangeAutomaticStandbySensorEnabledState(Guid deviceId, ActiveState activeState);
		Task<bool> ChangeAutomaticStandbySecButtonsEnabledState(Guid deviceId, ActiveState activeState);
		Task<bool> ChangeAutomaticStandbyStandbyTimerState(Guid deviceId, int standbyTimer);
	}
}
