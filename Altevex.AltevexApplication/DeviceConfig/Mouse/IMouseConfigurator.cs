/*
 * Changes mouse settings by device Guid and reads back the MouseConfiguration; each change returns
 * a bool outcome.
 */
using System;
using System.Threading.Tasks;

using Altevex.SharedCore.Entities.MouseConfiguration.Configuration;
using Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;

namespace Altevex.AltevexApplication.DeviceConfig.Mouse;

public interface IMouseConfigurator
{
    Task<bool> ChangeDpiConfiguration(Guid deviceId, DpiConfigurationChange change);
    Task<bool> ChangeAngleSnapingConfiguration(Guid deviceId, AngleSnappingConfigurationChange change);
    /// <summary>
    /// Liftoff distance has no counterpart in IMouseDeviceConfigurationHttpClient.
    /// </summary>
    Task<bool> ChangeLiftoffDistanceConfiguration(Guid deviceId, LiftoffDistanceConfigurationChange change);
    /// <summary>
    /// Polling rate, zero debounce and DPI level take plain int and bool values here. The pid-based
    /// HTTP client wraps each of them in a change object.
    /// </summary>
    Task<bool> ChangePollingRateConfiguration(Guid deviceId, int change);
    Task<bool> ChangeZeroDebounceConfiguration(Guid deviceId, bool change);
    Task<bool> ChangeDpiLevelConfiguration(Guid deviceId, int selectedDpiLevel);
    Task<MouseConfiguration> GetMouseConfiguration(Guid deviceId);
}
