/*
 * Mouse configuration calls keyed by pid. Each change is wrapped in its own change object and
 * returns a bool, and GetMouseConfiguration reads the current state back.
 */
using System.Threading.Tasks;

using Altevex.SharedCore.Entities.MouseConfiguration.Configuration;
using Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;

namespace Altevex.AltevexApplication.DeviceConfig.Profiles.Abstractions;

public interface IMouseDeviceConfigurationHttpClient
{
    Task<bool> ChangeDpiConfiguration(string pid, DpiConfigurationChange change);
    Task<bool> ChangeAngleSnapingConfiguration(string pid, AngleSnappingConfigurationChange change);
    Task<bool> ChangePollingRateConfiguration(string pid, PollingRateConfigurationChange change);
    Task<bool> ChangeZeroDebounceConfiguration(string pid, ZeroDebounceConfigurationChange change);
    /// <summary>
    /// The parameter named selectedDpiLevel is a DpiLevelConfigurationChange here, not the int that
    /// IMouseConfigurator takes.
    /// </summary>
    Task<bool> ChangeDpiLevelConfiguration(string pid, DpiLevelConfigurationChange selectedDpiLevel);
    Task<MouseConfiguration> GetMouseConfiguration(string pid);
}
