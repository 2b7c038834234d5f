/*
 * Keeps the negotiated HTTP IPC port in memory and writes it as JSON to HttpIpcOptions.json in the
 * common data path. Reads only use the in-memory value, so GetNegotiatedPort throws until
 * StoreNegotiatedPort has run on the same instance. Storing logs failures to create the folder or
 * write the file instead of throwing them.
 */
using Microsoft.Extensions.Logging;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.Serialization;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.LocalData
{
    public class PortNegotiationAccessor : IPortNegotiationReader, IPortNegotiationWriter
    {
        private readonly string _programDataStoragePath;
        private readonly string _httpIpcOptionsFilePath;
        private readonly ILogger<PortNegotiationAccessor> _logger;
        /// <summary>
        /// Null until the first StoreNegotiatedPort call.
        /// </summary>
        private ushort? _cachedPort;

        public PortNegotiationAccessor(LocalDataStorageOptions localDataStorageOptions, ILogger<PortNegotiationAccessor> logger)
        {
            _programDataStoragePath = localDataStorageOptions.CommonDataPath;
            _httpIpcOptionsFilePath = localDataStorageOptions.HttpIpcOptionsPath;
            _logger = logger;
        }
        public Task<ushort> GetNegotiatedPort()
        {
            if(_cachedPort != null)
            {
                return Task.FromResult((ushort)_cachedPort);
            }
            throw new InvalidOperationException("Port was not stored yet");
        }

        public async Task StoreNegotiatedPort(ushort port)
        {
            // Set before any file work, so in-memory reads succeed even if the write below fails.
            _cachedPort = port;
            try
            {
                Directory.CreateDirectory(_programDataStoragePath);
            }
            catch(Exception ex)
            {
                _logger.LogError(ex, $"Error Creating Directory {_programDataStoragePath}");
            }

            var fileName = Path.Combine(_programDataStoragePath, "HttpIpcOptions.json");
            var dto = new HttpIpcOptions(port);
            var serializedFile = JsonConvert.SerializeObject(dto);

            // The message names the configured HttpIpcOptionsPath. The file is written to
            // fileName, which is built from CommonDataPath.
            _logger.LogInformation($"Storing port {port} in {_httpIpcOptionsFilePath}");
            try
            {
                await File.WriteAllTextAsync(fileName, serializedFile);
            }
            catch(Exception ex)
            {
                _logger.LogError(ex, $"Error writing to {fileName}");
            }
            
        }
    }
}
