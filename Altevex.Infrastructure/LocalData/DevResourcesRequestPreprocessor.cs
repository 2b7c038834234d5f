/*
 * Before a DeviceMetadataResourcesRequest reaches its handler, the MediatR pipeline runs Process.
 * Process mirrors the development folders for assets, metadata and device binaries into the local
 * resource locations. Each copy is switched on separately by a developer-mode option, and every
 * path is fixed once in the constructor from the two storage option objects. The recursive
 * DirectoryCopy writes only files that are missing or older at the destination. Any exception is
 * logged rather than passed on, so the request still goes on to its handler when copying fails.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MediatR.Pipeline;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Altevex.AltevexApplication.DeviceMetadata;
using Altevex.SharedCore.Entities;

namespace Altevex.Infrastructure.LocalData
{
    public class DevResourcesRequestPreprocessor : IRequestPreProcessor<DeviceMetadataResourcesRequest>

    {
        /// <summary>
        /// Source paths sit under the development root (Assets, Metadata, Binaries/Lib/Devices).
        /// Destinations come from the local storage options, and only the assets destination is
        /// built by appending Assets to the local root.
        /// </summary>
        private readonly string _assetsSourcePath;
        private readonly string _assetsDestinationPath;
        private readonly string _metadataSourcePath;
        private readonly string _metadataDestinationPath;

        private readonly string _platformDllSourcePath;
        private readonly string _platformDllDestinationPath;

        /// <summary>
        /// The three Copy flags are read through Value on every Process call.
        /// </summary>
        private readonly IOptions<DeveloperModeConfiguration> _devModeOptions;
        private readonly ILogger<DevResourcesRequestPreprocessor> _logger;

        public DevResourcesRequestPreprocessor(LocalDevResourcesStorageOptions devStorageOptions,
            LocalDataStorageOptions localStorageOptions, IOptions<DeveloperModeConfiguration> devModeOptions,
            ILogger<DevResourcesRequestPreprocessor> logger)
        {
            _assetsSourcePath = Path.Combine(devStorageOptions.DevelopmentResourcesRootPath, "Assets");
            _assetsDestinationPath = Path.Combine(localStorageOptions.LocalResourcesRootPath, "Assets");
            _metadataSourcePath = Path.Combine(devStorageOptions.DevelopmentResourcesRootPath, "Metadata");
            _metadataDestinationPath = localStorageOptions.MetadataPath;
            _platformDllSourcePath = Path.Combine(devStorageOptions.DevelopmentResourcesRootPath, "Binaries", "Lib",
                "Devices");
            _platformDllDestinationPath = localStorageOptions.PlatformDllPath;
            _devModeOptions = devModeOptions;
            _logger = logger;
        }

        public Task Process(DeviceMetadataResourcesRequest request, CancellationToken cancellationToken)
        {
            try
            {
                // All three copies share one try block, so a failure in an earlier copy, such as a
                // missing source folder, skips the later ones, and files already copied stay in
                // place.
                if (_devModeOptions.Value.CopyLocalAssets) DirectoryCopy(_assetsSourcePath, _assetsDestinationPath);

                if (_devModeOptions.Value.CopyLocalMetadata)
                    DirectoryCopy(_metadataSourcePath, _metadataDestinationPath);

                if (_devModeOptions.Value.CopyPlatformDll)
                    DirectoryCopy(_platformDllSourcePath, _platformDllDestinationPath);


                // The copying runs synchronously on the caller's thread, and the method only hands
                // back an already completed task.
                return Task.CompletedTask;
            }
            catch (System.Exception exception)
            {
                _logger.LogError(exception, "Exception occured while trying to perform a directory copy");

                return Task.CompletedTask;
            }
        }


        private static void DirectoryCopy(string sourceDirName, string destDirName)
        {
            // Get the subdirectories for the specified directory.
            var dir = new DirectoryInfo(sourceDirName);

            // A missing source folder throws here and Process logs it, so a flag that is enabled
            // without the matching development folder only produces a log entry.
            if (!dir.Exists)
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);

            // Subfolders are listed before the destination is created, and each is copied
            // depth-first into a folder of the same name after this level's files.
            var dirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it.       
            if (!Directory.Exists(destDirName)) Directory.CreateDirectory(destDirName);


            // Get the files in the directory and copy them to the new location.
            var files = dir.GetFiles();
            foreach (var file in files)
            {
                var temppath = Path.Combine(destDirName, file.Name);

                var destinationFileInfo = new FileInfo(temppath);

                // Copy only when the destination lacks the file or has an older UTC write time: a
                // source written at 10:05 replaces a copy from 10:00, while equal times skip the
                // file. Files that exist only at the destination are never removed.
                if (!destinationFileInfo.Exists || destinationFileInfo.LastWriteTimeUtc < file.LastWriteTimeUtc)
                    file.CopyTo(temppath, true);
            }

            // Recursively call our method for each subdirectory
            foreach (var subdir in dirs)
            {
                var temppath = Path.Combine(destDirName, subdir.Name);
                DirectoryCopy(subdir.FullName, temppath);
            }
        }
    }

    public class LocalDataStorageOptions
    {
        public LocalDataStorageOptions(string localResourcesRootPath, string metadataPath, string platformDllPath,
            string executablePath)
        {
            LocalResourcesRootPath = localResourcesRootPath;
            MetadataPath = metadataPath;
            PlatformDllPath = platformDllPath;
            ExecutablePath = executablePath;
        }

        public string LocalResourcesRootPath { get; }

        public string MetadataPath { get; }

        public string PlatformDllPath { get; }

        public string ExecutablePath { get; }
    }

    public class LocalDevResourcesStorageOptions
    {
        public LocalDevResourcesStorageOptions(string developmentResourcesRootPath)
        {
            DevelopmentResourcesRootPath = developmentResourcesRootPath;
        }

        public string DevelopmentResourcesRootPath { get; }
    }
}
