using System.Collections.Generic;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// Supplies product IDs that may be used even though they were not found in the USB readout.
    /// </summary>
    public interface IAllowedUsbDevicesProvider
    {
        /// <summary>
        /// PIDs that should be added
        /// They can be added to <see cref="VendorSuportedPidProvider"/> but only once they were read
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<string>> GetPidAllowList();
    }
}
