/*
 * Loads device metadata from JSON files in a configured folder and returns one entry per device
 * PID. Each matching file is deserialized, paired with an assets path built from the platform root
 * and the metadata's supported platform version, and collected. When several files share a PID,
 * only the one with the highest Version survives.
 */
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.SharedCore.Entities;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.Metadata
{
    public class BackgroundServiceResourceAccessor : IDeviceResourceAccessor
    {
        private readonly string _metadataPath;
        private readonly string _platformDllRootPath;

        public BackgroundServiceResourceAccessor(LocalDataStorageOptions opt, ILogger<BackgroundServiceResourceAccessor> logger)
        {
            _metadataPath = opt.MetadataPath;
            _platformDllRootPath = opt.PlatformDllPath;
        }
        public async Task<IEnumerable<GenericResourceResultContainer<BackgroundServiceMetadataDto>>> ReadDeviceResourceWithAssetsPath()
        {
            // A missing folder yields an empty sequence rather than an exception.
            if (!Directory.Exists(_metadataPath))
            {
                return Enumerable.Empty<GenericResourceResultContainer<BackgroundServiceMetadataDto>>();
            }
            var files = Directory.EnumerateFiles(_metadataPath);
            List<GenericResourceResultContainer<BackgroundServiceMetadataDto>> allResources = new List<GenericResourceResultContainer<BackgroundServiceMetadataDto>>();
            foreach (var item in files)
            {
                var fileInfo = new FileInfo(item);
                // The Device_ prefix is matched case-sensitively, but the extension check ignores
                // case, so .JSON also counts.
                if (fileInfo.Name.StartsWith("Device_")
                    && string.Equals(fileInfo.Extension, ".json", System.StringComparison.OrdinalIgnoreCase))
                {
                    // FullName is already rooted, so Path.Combine returns it unchanged.
                    BackgroundServiceMetadataDto deviceObject = await ReadResource(Path.Combine(_metadataPath, fileInfo.FullName));
                    // A SupportedPlatformDllVersion of 3 gives the folder v3 under the platform
                    // root.
                    string assetsPath = Path.Combine(_platformDllRootPath, $"v{deviceObject.SupportedPlatformDllVersion}");
                    allResources.Add(new GenericResourceResultContainer<BackgroundServiceMetadataDto>(deviceObject, "", assetsPath));
                }
            }

            // Aggregate keeps the first entry on ties, so versions 2, 5, 5 keep the first 5.
            return allResources
                .ToLookup(x => x.Resource.PID)
                .Select(x => x.Aggregate((high, current) => current.Resource.Version > high.Resource.Version ? current : high));
        }
        private async Task<BackgroundServiceMetadataDto> ReadResource(string filePath)
        {
            var file = await File.ReadAllTextAsync(filePath);
            // Null JSON values are skipped, which leaves the DTO's default property values in
            // place.
            var settings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
            };
            var result = JsonConvert.DeserializeObject<BackgroundServiceMetadataDto>(file, settings);

            return result;
        }
    }
}
