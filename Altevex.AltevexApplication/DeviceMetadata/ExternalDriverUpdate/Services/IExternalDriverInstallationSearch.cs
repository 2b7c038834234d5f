/*
 * Queries installed drivers by name and version; each method answers with a bool, and two of them
 * also pass a found version string out.
 */
namespace Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Services
{
	public interface IExternalDriverInstallationSearch
	{
		bool CheckDriverVersionAvailable(string driverName, string requiredVersion, out string foundVersion);
		bool GetDriverVersion(string driverName, out string version);
		bool CheckDriverIsOlder(string driverName, string newVersion);
	}
}
