using Microsoft.Extensions.Logging;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.Serialization;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
namespace Altevex.BackgroundProcess.Metadata
{
    /// <summary>
    /// Reads device metadata files and keeps the highest Version for each PID.
    /// </summary>
    public class BackgroundServiceResourceReader : IDeviceResourceReader<BackgroundServiceMetadataDto>
    {
        private readonly string _metadataPath;
        private readonly string _platformDllRootPath;

        public BackgroundServiceResourceReader(LocalDataStorageOptions opt, ILogger<BackgroundServiceResourceReader>logger)
        {
            _metadataPath = opt.MetadataPath;
            _platformDllRootPath = opt.PlatformDllPath;
        }

        public async Task<IEnumerable<GenericResourceResultContainer<BackgroundServiceMetadataDto>>> ReadKnownDeviceResources()
        {
            // A missing metadata folder gives an empty result instead of an exception.
            if(!Directory.Exists(_metadataPath))
            {
                return Enumerable.Empty<GenericResourceResultContainer<BackgroundServiceMetadataDto>>();
            }

            var files = Directory.EnumerateFiles(_metadataPath);

            var allResources = new List<GenericResourceResultContainer<BackgroundServiceMetadataDto>>();
            foreach (var file in files)
            {
                var fileInfo = new FileInfo(file);
                // The prefix check is case-sensitive and the extension check is not.
                // "Device_a.JSON" is read, "device_a.json" is skipped.
                if (fileInfo.Name.StartsWith("Device_") && string.Equals(fileInfo.Extension, ".json", StringComparison.OrdinalIgnoreCase))
                {
                    // FullName is an absolute path, so Path.Combine returns it unchanged.
                    var resource = await ReadResource(Path.Combine(_metadataPath, fileInfo.FullName));
                    // Example: SupportedPlatformDllVersion 2 gives {PlatformDllPath}/v2.
                    var dllPath = Path.Combine(_platformDllRootPath, $"v{resource.SupportedPlatformDllVersion}");
                    allResources.Add(new GenericResourceResultContainer<BackgroundServiceMetadataDto>(resource, "", dllPath));
                }
            }

            var lookup = allResources.ToLookup(x => x.Resource.PID);
            // Only a strictly higher Version replaces the current one, so ties keep the first file
            // read. Example: versions 3, 5, 5 for one PID return the first 5. Every group has at
            // least one item, so Aggregate without a seed does not throw.
            return lookup.Select(x => x.Aggregate((high, current) => current.Resource.Version > high.Resource.Version ? current : high));
        }

        private async Task<BackgroundServiceMetadataDto> ReadResource(string filePath)
        {
            var contents = await File.ReadAllTextAsync(filePath);

            // With NullValueHandling.Ignore, JSON nulls are skipped and those properties keep the
            // values the DTO's constructor set.
            JsonSerializerSettings settings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore
            };

            return JsonConvert.DeserializeObject<BackgroundServiceMetadataDto>(contents, settings);
        }
    }
}
