/*
 * Declares registry probes for detecting an installed external driver. Each
 * ExternalDriverInstallationDefinitions groups a target driver name with several
 * SoftwareInstallationDefinition entries. Each entry points at a Windows uninstall registry root
 * and gives the value names plus regular expressions for matching a display name and extracting a
 * version. AllDrivers gathers the static definitions into one list for callers that iterate over
 * every known driver.
 */
using Altevex.AltevexApplication.Services.Installation;
using System.Collections.Generic;

namespace Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Models
{
    /// <summary>
    /// This class represents the installation information of an external driver.
    /// It contains all information an external driver installer might write into the registry about the application.
    /// </summary>
    public class ExternalDriverInstallationDefinitions
    {
        public string TargetDriverName { get; set; }

        public List<SoftwareInstallationDefinition> Definitions { get; set; }
    }

    /// <summary>
    /// The fields are static readonly, but the objects and lists they reference stay mutable, so a
    /// caller that edits them changes them for every later reader.
    /// </summary>
    public static class ExternalDriverInstallationDefinitionsList
    {
        /// <summary>
        /// Checks both the native uninstall root and the WOW6432Node root, which holds entries
        /// written by 32-bit installers on 64-bit Windows. The first display-name pattern allows
        /// leading whitespace and requires at least one whitespace character between words, while
        /// the others allow none.
        /// </summary>
        public static readonly ExternalDriverInstallationDefinitions TurtleBeachAudioDriverDefinitions = new ExternalDriverInstallationDefinitions()
        {
            TargetDriverName = "Waves",
            Definitions = new List<SoftwareInstallationDefinition>()
            {
                // 64 bit one
                new SoftwareInstallationDefinition()
                {
                    // The version pattern captures everything after any leading whitespace as
                    // group 1.
                    RootPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                    DisplayNameKey = "DisplayName",
                    DisplayNameTest = @"\s*Turtle\s+Beach\s+Audio.*",
                    DisplayVersionKey = "DisplayVersion",
                    DisplayVersionExtractionRegEx = @"\s*(.+)\s*",
                },
                new SoftwareInstallationDefinition()
                {
                    RootPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                    DisplayNameKey = "DisplayName",
                    DisplayNameTest = @"Turtle\s*Beach\s*Audio",
                    DisplayVersionKey = "DisplayVersion",
                    DisplayVersionExtractionRegEx = @"\s*(.+)\s*",
                },
                new SoftwareInstallationDefinition()
                {
                    RootPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
                    DisplayNameKey = "DisplayName",
                    DisplayNameTest = @"Turtle\s*Beach\s*Audio",
                    DisplayVersionKey = "DisplayVersion",
                    DisplayVersionExtractionRegEx = @"\s*(.+)\s*",
                },
                new SoftwareInstallationDefinition()
                {
                    RootPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
                    DisplayNameKey = "DisplayName",
                    DisplayNameTest = @"Turtle\s*Beach\s*Audio",
                    DisplayVersionKey = "DisplayVersion",
                    DisplayVersionExtractionRegEx = @"\s*(.+)\s*",
                }
            }
        };

        /// <summary>
        /// Static field initializers run in textual order, so this list can refer to the definition
        /// declared above; moving it before that field would put null into the list.
        /// </summary>
        public static readonly List<ExternalDriverInstallationDefinitions> AllDrivers = new List<ExternalDriverInstallationDefinitions>
        {
            TurtleBeachAudioDriverDefinitions,
        };
    }
}
