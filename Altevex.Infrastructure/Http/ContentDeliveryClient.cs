using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.DeviceMetadata.DeviceUpdates;

namespace Altevex.Infrastructure.Http
{
    /// <summary>
    /// Downloads a resource (firmware archive, driver archive, application release) from its
    /// absolute URI into a new temporary file and returns that file's path. Failures are thrown;
    /// the callers turn them into failed download results.
    /// </summary>
    public class ContentDeliveryClient : IContentDeliveryClient
    {
        private readonly HttpClient                     _httpClient;
        private readonly ILogger<ContentDeliveryClient> _logger;

        public ContentDeliveryClient(HttpClient httpClient, ILogger<ContentDeliveryClient> logger)
        {
            _httpClient = httpClient;
            _logger     = logger;
        }

        /// <summary>
        /// Each download gets its own file with a unique name (e.g. /tmp/tmpA1b2C3.tmp), so callers
        /// that unpack next to it by its name never meet an earlier download.
        /// </summary>
        public async Task<string> HandleDownloadRequest(Uri resourceUri, CancellationToken token)
        {
            using var response = await _httpClient.GetAsync(resourceUri, HttpCompletionOption.ResponseHeadersRead, token)
                .ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            var filePath = Path.GetTempFileName();
            try
            {
                await using var file = File.Create(filePath);
                await response.Content.CopyToAsync(file, token).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // A partial file is of no use to anyone.
                File.Delete(filePath);
                throw;
            }

            _logger.LogInformation($"Downloaded '{resourceUri}' to '{filePath}'.");

            return filePath;
        }
    }
}
