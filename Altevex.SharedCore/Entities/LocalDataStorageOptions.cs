using System.IO;

namespace Altevex.SharedCore.Entities
{
    /// <summary>
    /// Folders the programs read and write: the per-user folder (with the assets under it), the
    /// device metadata, the platform libraries and the data shared by all users, which also holds
    /// HttpIpcOptions.json with the negotiated port.
    /// </summary>
    public class LocalDataStorageOptions
    {
        private const string HttpIpcOptionsFileName = "HttpIpcOptions.json";

        public LocalDataStorageOptions(string localResourcesRootPath, string metadataPath, string platformDllPath, string commonDataPath)
        {
            AssetsPath = Path.Combine(localResourcesRootPath, "Assets");
            MetadataPath = metadataPath;
            PlatformDllPath = platformDllPath;
            CommonDataPath = commonDataPath;
            HttpIpcOptionsPath = Path.Combine(commonDataPath, HttpIpcOptionsFileName);
        }

        public string AssetsPath { get; }

        public string MetadataPath { get; }

        public string PlatformDllPath { get; }

        public string CommonDataPath { get; }

        /// <summary>
        /// CommonDataPath/HttpIpcOptions.json, the file the service writes its port to.
        /// </summary>
        public string HttpIpcOptionsPath { get; }
    }
}
