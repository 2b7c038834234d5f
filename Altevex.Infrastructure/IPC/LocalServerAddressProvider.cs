using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.Abstractions;
using Altevex.SharedCore.Abstractions;

namespace Altevex.Infrastructure.IPC
{
    public class LocalServerAddressProvider : ILocalServerAddressProvider
    {
        /// <summary>
        /// The only key ever used, so the dictionary holds at most one address.
        /// </summary>
        private const string AddressKey = "address";
        
        private readonly ILogger<LocalServerAddressProvider> _logger;
        private readonly IPortNegotiationReader _port;

        private readonly ConcurrentDictionary<string, string>
            _serverAddress = new ConcurrentDictionary<string, string>();

        public LocalServerAddressProvider(ILogger<LocalServerAddressProvider> logger, IPortNegotiationReader port)
        {
            _logger = logger;
            _port = port;
        }
        
        public async Task<string> GetServerAddress()
        {
            if (_serverAddress.TryGetValue(AddressKey, out var address))
            {
                return address;
            }

            return await DetermineServerAddress().ConfigureAwait(false);
        }

        /// <summary>
        /// Negotiates the port again and overwrites the cache even when an address is already
        /// stored; callers then pick up the new value through GetServerAddress.
        /// </summary>
        public async Task RefreshServerAddress()
        {
            await DetermineServerAddress().ConfigureAwait(false);
        }

        private async Task<string> DetermineServerAddress()
        {
            try
            {
                var port = await GetServerPort().ConfigureAwait(false);
                var formattedAddress = $"http://localhost:{port}";
            
                // Updated only after the port was read successfully, so a failure leaves any
                // earlier cached address in place.
                _serverAddress[AddressKey] = formattedAddress;
            
                return formattedAddress;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error acquiring local server port");
                // Rethrows after logging, so callers of GetServerAddress and RefreshServerAddress
                // get the original exception.
                throw;
            }
        }

        private async Task<int> GetServerPort()
        {
            return await _port.GetNegotiatedPort().ConfigureAwait(false);
        }
    }
}
