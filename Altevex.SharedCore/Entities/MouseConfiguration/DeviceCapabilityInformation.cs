using System.Collections.Generic;
using System.Linq;

namespace Altevex.SharedCore.Entities.MouseConfiguration
{
    /// <summary>
    /// The capability names a device's metadata lists (see Capabilities), e.g. "Dpi" or
    /// "AngleSnapping".
    /// </summary>
    public class DeviceCapabilityInformation
    {
        public DeviceCapabilityInformation(IEnumerable<string> capabilities)
        {
            Capabilities = capabilities;
        }

        /// <summary>
        /// A device with no capabilities.
        /// </summary>
        public static readonly DeviceCapabilityInformation Invalid = new DeviceCapabilityInformation(new List<string>());

        public IEnumerable<string> Capabilities { get; }

        /// <summary>
        /// Exact, case-sensitive match against the listed names.
        /// </summary>
        public bool IsCapableOf(string capability)
        {
            return Capabilities.Contains(capability);
        }
    }
}
