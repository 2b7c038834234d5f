using System.Collections.Generic;

namespace Altevex.SharedCore.Entities
{
    /// <summary>
    /// Developer switches read through IOptions: devices still in development, local files to copy
    /// over the installed ones, and what the UI shows in addition.
    /// </summary>
    public class DeveloperModeConfiguration
    {
        /// <summary>
        /// PIDs allowed even though they are not on the fixed allow list.
        /// </summary>
        public List<string> PidsInDevelopment { get; set; }

        public bool CopyLocalAssets { get; set; }

        public bool CopyLocalMetadata { get; set; }

        public bool CopyPlatformDll { get; set; }

        public bool ShowFakeDevices { get; set; }

        public bool ShowFeaturesInDevelopment { get; set; }
    }
}
