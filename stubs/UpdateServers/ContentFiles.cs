// Stand-in content delivery (stubs/UpdateServers), because the real one is not reachable here: serves the files under its content folder.
using System;
using System.IO;
using System.IO.Compression;
using Microsoft.AspNetCore.Http;

namespace UpdateServers
{
    /// <summary>
    /// Serves content/{path} from the content folder. When the file is not there but a folder of
    /// the same name without ".zip" is, that folder is sent as a zip archive (the files keep their
    /// Unix permissions, so an installer script stays executable after unpacking).
    /// </summary>
    public sealed class ContentFiles
    {
        private readonly string _root;

        public ContentFiles(string root)
        {
            _root = Path.GetFullPath(root);
        }

        public IResult Serve(string path)
        {
            var fullPath = Path.GetFullPath(Path.Combine(_root, path ?? string.Empty));
            // Nothing outside the content folder is served.
            if (!fullPath.StartsWith(_root + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                return Results.NotFound();
            }

            if (File.Exists(fullPath))
            {
                return Results.File(fullPath, "application/octet-stream", Path.GetFileName(fullPath));
            }

            var folder = fullPath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ? fullPath[..^4] : null;
            if (folder == null || !Directory.Exists(folder))
            {
                return Results.NotFound();
            }

            var archive = new MemoryStream();
            ZipFile.CreateFromDirectory(folder, archive);
            return Results.File(archive.ToArray(), "application/zip", Path.GetFileName(fullPath));
        }
    }
}
