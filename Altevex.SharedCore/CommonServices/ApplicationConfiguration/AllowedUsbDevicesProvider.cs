/*
 * Supplies an allow list of PIDs: five fixed lowercase hex product IDs merged with the development
 * PIDs from DeveloperModeConfiguration.
 */
using Microsoft.Extensions.Options;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

namespace Altevex.SharedCore.CommonServices.ApplicationConfiguration
{
    public class AllowedUsbDevicesProvider : IAllowedUsbDevicesProvider
    {
        private readonly List<string> _allowList = new List<string>()
        {
            "3a3a", // Air
            "3a3b", // Air Wireless
            "3a3c", // Air Dark
            "3a3d", // Air Wireless Dark
            "3a56", // Rocket AIMO
        };

        private readonly List<string> _devicesInDevelpment;

        public AllowedUsbDevicesProvider(IOptions<DeveloperModeConfiguration> devOptions)
        {
            // A null options object, Value or PidsInDevelopment all give an empty list, so the
            // later Union never gets null.
            _devicesInDevelpment = devOptions?.Value?.PidsInDevelopment != null ? devOptions?.Value?.PidsInDevelopment : new List<string>();
        }

        /// <summary>
        /// Union drops duplicates: a development list of "3a3a" and "4b00" yields the five fixed
        /// IDs plus "4b00".
        /// </summary>
        public Task<IEnumerable<string>> GetPidAllowList() => Task. FromResult(_allowList.Union(_devicesInDevelpment));
    }
}
