/*
 * Finds the local HTTP port by asking over IPC first. If that gives no answer, it reads the port
 * from a JSON file whose path comes from the shared storage options.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.Serialization;
using Altevex.SharedCore.IPC.Contracts;
using Newtonsoft.Json;

namespace Altevex.Infrastructure.LocalData
{
    public class PortNegotiationReader : IPortNegotiationReader
    {
        private readonly string _filePath;

        private readonly ILogger<PortNegotiationReader> _logger;
        private readonly IIPcHandler<PortNegotiationContract> _ipcClient;

        /// <summary>
        /// The fully qualified type is the SharedCore options class, not the
        /// LocalDataStorageOptions declared in this namespace, which has no HttpIpcOptionsPath.
        /// </summary>
        public PortNegotiationReader(Altevex.SharedCore.Entities.LocalDataStorageOptions localDataStorageOptions, ILogger<PortNegotiationReader> logger, IIPcHandler<PortNegotiationContract> ipcClient)
        {
            _filePath = localDataStorageOptions.HttpIpcOptionsPath;
            _logger = logger;
            _ipcClient = ipcClient;
        }

        public async Task<ushort> GetNegotiatedPort()
        {
            var ipcNegotiatedPort = await _ipcClient.WriteAndRead(new PortNegotiationContract());
            // A null IPC reply falls back to the file, but an exception from WriteAndRead is not
            // caught here and skips the fallback.
            if (ipcNegotiatedPort != null)
            {
                return ipcNegotiatedPort.Port;
            }

            return await GetPortFromFile();
        }

        private async Task<ushort> GetPortFromFile()
        {
            if (!File.Exists(_filePath))
            {
                _logger.LogError($"File {_filePath} not found");
                throw new InvalidOperationException($"File {_filePath} not found");
            }

            var fileContent = await File.ReadAllTextAsync(_filePath);
            var deserialized = JsonConvert.DeserializeObject<HttpIpcOptions>(fileContent);
            if (deserialized == null)
            {
                // Content that deserializes to null, such as the JSON literal null, fails here.
                // The message carries at most the first 2000 characters, so a 5000-character file
                // shows only its start.
                throw new InvalidOperationException($"File {_filePath} could not be deserialized. Content:{Environment.NewLine}{fileContent.Substring(0, Math.Min(fileContent.Length, 2000))}");
            }

            return deserialized.Port;
        }
    }
}
