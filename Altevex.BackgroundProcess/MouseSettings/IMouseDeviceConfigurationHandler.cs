/*
 * Mouse settings contract keyed by device PID: each change method returns a Task<bool> result, and
 * GetMouseConfiguration reads back the whole configuration.
 */
using Altevex.SharedCore.Entities.MouseConfiguration;
using Altevex.SharedCore.Entities.MouseConfiguration.Configuration;
using Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.MouseSettings
{
    public interface IMouseDeviceConfigurationHandler
    {
        Task<bool> ChangeDpiConfiguration(string pid, DpiConfigurationChange change);

        Task<bool> ChangeAngleSnapingConfiguration(string pid, AngleSnappingConfigurationChange change);

        Task<bool> ChangeLiftoffDistanceConfiguration(string pid, LiftoffDistanceConfigurationChange change);

        /// <summary>
        /// Polling rate takes a plain int rather than a change object, and zero debounce likewise
        /// takes a bare bool.
        /// </summary>
        Task<bool> ChangePollingRateConfiguration(string pid, int change);

        Task<bool> ChangeZeroDebounceConfiguration(string pid, bool change);

        /// <summary>
        /// Takes the selected DPI level as an int, whereas ChangeDpiConfiguration takes a
        /// DpiConfigurationChange.
        /// </summary>
        Task<bool> ChangeDpiLevelConfiguration(string pid, int selectedDpiLevel);

        Task<MouseConfiguration> GetMouseConfiguration(string pid);
    }
}
