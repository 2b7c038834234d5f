/*
 * Reads, writes and deploys device resources on the local disk. Metadata is stored as
 * Device_*.json files in the metadata folder. Reading loads every such file, pairs it with its
 * image-asset and platform-DLL folders, and keeps only the highest version per PID. Deployment
 * extracts archives or copies DLLs into version folders derived from the resource. Every write
 * target first goes through EnsureWithinBaseFolder, which throws if the target resolves outside
 * its base folder.
 */
#region Using Directives

using Altevex.Infrastructure.LocalData;
using Altevex.Infrastructure.Serialization;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.AltevexApplication.DeviceMetadata.Models.Serialization;
using Altevex.SharedCore;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

#endregion

namespace Altevex.Infrastructure
{
    /// <summary>
    /// Represents an object that provides access to
    /// ALTEVEX device resources stored locally on the machine.
    /// </summary>
    public class LocalDeviceResourceAccessor : IDeviceResourceAccessor, IDeviceResourceReader<DeviceResourceDto>
    {
        private readonly string _metadataPath;
        private readonly string _deviceAssetsPath;
        private readonly string _platformDllRootPath;

        /// <summary>
        /// Built once in the static constructor and used only when writing metadata: camel-case
        /// names, enums as strings, and the resolver that leaves MainDisplayData out of
        /// DeviceResourceDto output.
        /// </summary>
        private static readonly JsonSerializerSettings _serializerSettings;

        /// <inheritdoc />
        public LocalDeviceResourceAccessor(LocalData.LocalDataStorageOptions opt)
        {
            _metadataPath = opt.MetadataPath;
            // Device image assets and external drivers both live under
            // LocalResourcesRootPath/Assets/Devices, with one subfolder per PID.
            _deviceAssetsPath = Path.Combine(opt.LocalResourcesRootPath, "Assets", "Devices");
            _platformDllRootPath = opt.PlatformDllPath;
        }

        #region IDeviceResourceReader<T>

        /// <inheritdoc />
        public async Task<IEnumerable<GenericResourceResultContainer<DeviceResourceDto>>> ReadKnownDeviceResources()
        {
            return await ReadDeviceResourceWithAssetsPath();
        }

        /// <inheritdoc />
        [Obsolete("Method is obsolete and only used in tests. Use ReadDeviceResourceWithAssetsPath() instead.")]
        public async Task<IEnumerable<DeviceResourceDto>> ReadDeviceResources()
        {
            return (await ReadDeviceResourceWithAssetsPath()).Select(x => x.Resource);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<DeviceMetadataResultContainer>> ReadDeviceResourceWithAssetsPath()
        {
            // A missing metadata folder yields an empty result instead of an exception from
            // EnumerateFiles.
            if (!Directory.Exists(_metadataPath))
            {
                return Enumerable.Empty<DeviceMetadataResultContainer>();
            }

            var files = Directory.EnumerateFiles(_metadataPath);
            var allResources = new List<DeviceMetadataResultContainer>();
            foreach (var filePath in files)
            {
                var fileInfo = new FileInfo(filePath);
                // The Device_ prefix is matched case-sensitively and the extension ignoring case,
                // so device_a.json is skipped but Device_A.JSON is read.
                if (fileInfo.Name.StartsWith("Device_") && String.Equals(fileInfo.Extension, ".json", StringComparison.OrdinalIgnoreCase))
                {
                    var deviceResource = await ReadResource(Path.Combine(_metadataPath, fileInfo.FullName));
                    var assetsImagePath = GetDeviceImageAssetsRoot(deviceResource);
                    var assetsDllPath = GetPlatformDllRoot(deviceResource);
                    allResources.Add(new DeviceMetadataResultContainer(deviceResource, assetsImagePath, assetsDllPath));
                }
            }

            // Entries are grouped by PID, and each group keeps the one with the greatest Version,
            // so versions 1, 3 and 2 of one PID yield the version 3 entry. On equal versions the
            // strict comparison keeps whichever was enumerated first.
            return allResources.ToLookup(x => x.Resource.PID)
                .Select(x => x.Aggregate((high, current) => current.Resource.Version > high.Resource.Version ? current : high));
        }

        /// <inheritdoc />
        public async Task WriteDeviceResource(DeviceResourceDto deviceResource)
        {
            // Falls back to DisplayName when DeviceName or its FullName is null; if both are null,
            // Replace throws.
            var deviceNameStr = deviceResource.DeviceName?.FullName ?? deviceResource.DisplayName;
            // Spaces are stripped, so a device named Pro Mouse at version 2 becomes
            // Device_ProMouse_v2.json, which the reader's prefix and extension filter accepts.
            var fileName = $"Device_{deviceNameStr.Replace(" ", "")}_v{deviceResource.Version}.json";
            var fileContent = JsonConvert.SerializeObject(deviceResource, Formatting.Indented, _serializerSettings);

            // Throws if separators or .. segments in the device name would place the file outside
            // the metadata folder.
            var filePath = EnsureWithinBaseFolder(_metadataPath, Path.Combine(_metadataPath, fileName));

            // The folder is created first because WriteAllTextAsync does not create directories;
            // an existing file with the same name is overwritten.
            Directory.CreateDirectory(_metadataPath);
            await File.WriteAllTextAsync(filePath, fileContent);
        }

        /// <inheritdoc />
        public void DeployNewDeviceResources(string sourceArchivePath, DeviceResourceDto device)
        {
            var deviceAssetsFolder = EnsureWithinBaseFolder(_deviceAssetsPath, GetDeviceImageAssetsRoot(device));
            Directory.CreateDirectory(deviceAssetsFolder);
            // overwriteFiles: true lets a redeploy to the same PID and image version replace files
            // already there.
            ZipFile.ExtractToDirectory(sourceArchivePath, deviceAssetsFolder, overwriteFiles: true);
        }

        /// <inheritdoc />
        public void DeployNewPlatformDll(string platformDllPath, DeviceResourceDto device)
        {
            var platformDllRoot = EnsureWithinBaseFolder(_platformDllRootPath, GetPlatformDllRoot(device));
            // The Dll value is checked against its version folder too, since a rooted or
            // ..-prefixed name would otherwise leave it.
            var destDllPath = EnsureWithinBaseFolder(platformDllRoot, Path.Combine(platformDllRoot, device.Dll));

            Directory.CreateDirectory(platformDllRoot);
            
            // File.Copy without overwrite throws if this DLL already exists there.
            File.Copy(platformDllPath, destDllPath);
        }

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Layout is Assets/Devices/PID/vSupportedImageVersion; reading and deployment share it, so
        /// the paths the reader returns match where DeployNewDeviceResources extracts.
        /// </summary>
        private string GetDeviceImageAssetsRoot(DeviceResourceDto device)
        {
            return Path.Combine(
                _deviceAssetsPath,
                device.PID,
                $"v{device.SupportedImageVersion}");
        }

        private string GetPlatformDllRoot(DeviceResourceDto device)
        {
            return Path.Combine(_platformDllRootPath, $"v{device.SupportedPlatformDllVersion}");
        }

        /// <inheritdoc />
        public string DeployNewDeviceExternalDriver(string sourceArchivePath, string devicePid, int version)
        {
            var deviceExternalDriverFolder = EnsureWithinBaseFolder(_deviceAssetsPath, GetDeviceExternalDriverRoot(devicePid, version));

            Directory.CreateDirectory(deviceExternalDriverFolder);
            // Unlike image deployment, existing files are kept, so extracting over a file already
            // present throws.
            ZipFile.ExtractToDirectory(sourceArchivePath, deviceExternalDriverFolder, overwriteFiles: false);

            return deviceExternalDriverFolder;
        }

        /// <summary>
        /// Uses the same PID/version layout as image assets, so a driver and images with matching
        /// version share one folder.
        /// </summary>
        private string GetDeviceExternalDriverRoot(string devicePid, int version)
        {
            return Path.Combine(_deviceAssetsPath, devicePid, $"v{version}");
        }

        /// <summary>
        /// The target's full path must start with the full base plus a trailing separator, so a
        /// base named data does not match data2. An empty base means the current directory, and a
        /// path equal to the base itself is rejected. The caller's path is returned as given.
        /// </summary>
        private static string EnsureWithinBaseFolder(string baseFolder, string path)
        {
            var root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }

            var fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The resource path lies outside of its base folder.", nameof(path));
            }

            return path;
        }

        private async Task<DeviceResourceDto> ReadResource(string filePath)
        {
            var fileContent = await File.ReadAllTextAsync(filePath);
            // Ignoring nulls leaves explicit JSON null values unassigned, so those properties keep
            // their defaults.
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            return JsonConvert.DeserializeObject<DeviceResourceDto>(fileContent, settings);
        }

        #endregion

        static LocalDeviceResourceAccessor()
        {
            _serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new DeviceResourceContractResolver
                {
                    NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy(),
                },

                Converters = new List<JsonConverter> { new Newtonsoft.Json.Converters.StringEnumConverter() }
            };
        }
    }
}
