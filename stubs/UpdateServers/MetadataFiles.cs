// Stand-in update server's device metadata (stubs/UpdateServers), because the real service is not reachable here: the Device_*.json files in its metadata folder (those of the stand-in devices).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace UpdateServers
{
    /// <summary>
    /// The newest metadata file per PID (its "pid" and "version" fields), read anew on each request.
    /// </summary>
    public sealed class MetadataFiles
    {
        private readonly string _root;

        public MetadataFiles(string root)
        {
            _root = root;
        }

        /// <summary>
        /// A JSON array with the newest metadata of each asked PID the folder has.
        /// </summary>
        public IResult Latest(IEnumerable<string> pids)
        {
            var asked = new HashSet<string>(pids.Select(x => x.Trim()), StringComparer.OrdinalIgnoreCase);
            var array = new JsonArray(Newest().Where(x => asked.Contains(x.Key)).Select(x => x.Value).ToArray());

            return Results.Text(array.ToJsonString(), "application/json");
        }

        /// <summary>
        /// The newest metadata version of the PID, or 404.
        /// </summary>
        public IResult LatestVersion(string pid)
        {
            var newest = Newest().FirstOrDefault(x => string.Equals(x.Key, pid, StringComparison.OrdinalIgnoreCase));

            return newest.Value == null ? Results.NotFound() : Results.Json((int)newest.Value["version"]);
        }

        private IEnumerable<KeyValuePair<string, JsonNode>> Newest()
        {
            if (!Directory.Exists(_root))
            {
                return Enumerable.Empty<KeyValuePair<string, JsonNode>>();
            }

            return Directory.GetFiles(_root, "Device_*.json")
                .Select(file => JsonNode.Parse(File.ReadAllText(file)))
                .GroupBy(node => (string)node["pid"], StringComparer.OrdinalIgnoreCase)
                .Select(group => new KeyValuePair<string, JsonNode>(group.Key, group.OrderByDescending(node => (int)node["version"]).First()));
        }
    }
}
