/*
 * Mouse settings API keyed by device Guid: one read of the MouseConfiguration, plus change methods
 * that each return a bool result.
 */
using System;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceConfig.Mouse.Models.Configuration;
using Altevex.AltevexApplication.DeviceConfig.Mouse.Models.ConfigurationChange;

namespace Altevex.AltevexApplication.Abstractions
{
	public interface IMouseConfigurator
	{
		Task<bool> ChangeDpiConfiguration(Guid deviceId, DpiConfigurationChange change);
		Task<bool> ChangeAngleSnapingConfiguration(Guid deviceId, AngleSnappingConfigurationChange change);
		Task<bool> ChangeLiftoffDistanceConfiguration(Guid deviceId, LiftoffDistanceConfigurationChange change);
		/// <summary>
		/// Polling rate, zero debounce and DPI level are passed as plain int or bool values rather
		/// than as change types.
		/// </summary>
		Task<bool> ChangePollingRateConfiguration(Guid deviceId, int change);
		Task<bool> ChangeZeroDebounceConfiguration(Guid deviceId, bool change);
		Task<bool> ChangeDpiLevelConfiguration(Guid deviceId, int selectedDpiLevel);
		Task<MouseConfiguration> GetMouseConfiguration(Guid deviceId);
	}
}
