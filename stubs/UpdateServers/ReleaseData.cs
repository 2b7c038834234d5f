// Stand-in update server (stubs/UpdateServers), because the real one is not reachable here: the application release and the firmware it offers, read from its JSON data file on every request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Http;

namespace UpdateServers
{
    /// <summary>
    /// Answers from the data file (see serverdata/updates.json), read anew on each request so that
    /// an edit takes effect at once.
    /// </summary>
    public sealed class ReleaseData
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);
        private readonly string _path;

        public ReleaseData(string path)
        {
            _path = path;
        }

        /// <summary>
        /// 200 with {version, location} when the offered release is newer than the caller's
        /// version (compared as System.Version, so 1.1.0 is newer than 1.0.0.0 and 1.1.0.0 is not
        /// newer than 1.1.0.0); 204 otherwise; 400 for a version that does not parse.
        /// </summary>
        public IResult SoftwareUpdate(string currentVersion, Uri baseUri)
        {
            if (!Version.TryParse(currentVersion, out var current))
            {
                return Results.BadRequest($"'{currentVersion}' is not a version.");
            }

            var software = Read().Software;
            if (software == null || !Version.TryParse(software.Version, out var offered) || offered <= current)
            {
                return Results.NoContent();
            }

            return Results.Json(new { version = software.Version, location = Absolute(baseUri, software.Location) });
        }

        /// <summary>
        /// 200 with the latest firmware of the PID {devicePid, versionNr, severity, changeLog,
        /// location}; 404 for a PID the data does not list.
        /// </summary>
        public IResult Firmware(string pid, Uri baseUri)
        {
            var release = Read().Firmware.FirstOrDefault(x => string.Equals(x.DevicePid, pid, StringComparison.OrdinalIgnoreCase));
            if (release == null)
            {
                return Results.NotFound();
            }

            return Results.Json(new
            {
                devicePid = release.DevicePid,
                versionNr = release.VersionNr,
                severity = release.Severity,
                changeLog = release.ChangeLog,
                location = release.Location == null ? null : Absolute(baseUri, release.Location)
            });
        }

        private UpdateData Read()
        {
            return JsonSerializer.Deserialize<UpdateData>(File.ReadAllText(_path), JsonOptions);
        }

        private static string Absolute(Uri baseUri, string location)
        {
            return new Uri(baseUri, location).AbsoluteUri;
        }

        private sealed class UpdateData
        {
            public SoftwareRelease Software { get; set; }
            public List<FirmwareRelease> Firmware { get; set; } = new List<FirmwareRelease>();
        }

        private sealed class SoftwareRelease
        {
            public string Version { get; set; }
            public string Location { get; set; }
        }

        private sealed class FirmwareRelease
        {
            public string DevicePid { get; set; }
            public int VersionNr { get; set; }
            public string Severity { get; set; }
            public string Location { get; set; }
            public List<ChangeLogEntry> ChangeLog { get; set; } = new List<ChangeLogEntry>();
        }

        private sealed class ChangeLogEntry
        {
            public int Version { get; set; }
            public string Severity { get; set; }
            public string Text { get; set; }
        }
    }
}
