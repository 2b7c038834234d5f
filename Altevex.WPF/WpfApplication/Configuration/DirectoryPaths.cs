/*
 * Builds the Data and Logs paths under a given root and creates each directory before returning
 * its path.
 */
using System.IO;

namespace Altevex.WPF.WpfApplication.Configuration
{
    public static class DirectoryPaths
    {
        private const string Data = "Data";
        private const string Logs = "Logs";

        public static string DataPath(string rootPath)
        {
            return CombineAndEnsure(rootPath, Data);
        }

        public static string LogPath(string rootPath)
        {
            return CombineAndEnsure(rootPath, Logs);
        }

        private static string CombineAndEnsure(string rootPath, string subPath)
        {
            var finalPath = Path.Combine(rootPath, subPath);
            // CreateDirectory also creates missing parents and does nothing when the folder
            // already exists, so repeated calls return the same path without error. It throws for
            // an invalid path or denied access.
            Directory.CreateDirectory(finalPath);
            return finalPath;
        }
    }
}
