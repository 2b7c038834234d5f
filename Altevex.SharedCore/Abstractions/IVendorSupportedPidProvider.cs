using System.Collections.Generic;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// Read all supported PIDs (VID + PID)
    /// </summary>
    public interface IVendorSupportedPidProvider
    {
        /// <summary>
        /// Gets supported devices by their VIDs
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<string>> GetSupportedPids();

        /// <summary>
        /// Gets supported devices by their VIDs. Forces new readout skipping built-in cache
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<string>> GetSupportedPidsForceNewReadout();

        /// <summary>
        /// Adds supported PIDs to cached list 
        /// </summary>
        /// <param name="pid">pid to be added</param>
        /// <returns></returns>
        Task<bool> AddSupportedPid(string pid);

        /// <summary>
        /// Removes supported PIDs from cached list 
        /// </summary>
        /// <param name="pid">pid to be removed</param>
        /// <returns></returns>
        Task<IEnumerable<string>> RemoveSupportedPid(string pid);
    }
}
