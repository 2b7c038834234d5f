/*
 * Static telemetry values: the entry assembly's product version, read once in the static
 * constructor, and a user identifier made by SHA-256 hashing the registry MachineGuid as UTF-8.
 */
using Altevex.SharedCore.Abstractions;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Altevex.SharedCore.CommonServices.ApplicationConfiguration.TelemetryMetadata
{
    public static class AppHostMetadata
    {
        static AppHostMetadata()
        {
            ApplicationProductVersion = GetProductVersion();
        }

        public static string ApplicationProductVersion { get; }

        public static string GetUserIdentifier(IRegistryValueReader registryReader)
        {
            return GetStringHash(registryReader.ReadStringValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid"));
        }

        private static string GetProductVersion() => FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;

        private static string GetStringHash(string source)
        {
            var sha256Hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(source));

            var builder = new StringBuilder();
            // Each hash byte becomes two lowercase hex digits, so the identifier is always 64
            // characters; byte 0x0A appends "0a".
            for (int i = 0; i < sha256Hash.Length; i++)
            {
                builder.Append(sha256Hash[i].ToString("x2"));
            }

            return builder.ToString();
        }
    }
}
