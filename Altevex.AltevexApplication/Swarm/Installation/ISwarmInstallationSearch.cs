namespace Altevex.AltevexApplication.Swarm.Installation;

public interface ISwarmInstallationSearch
{
    /// <summary>
    /// Only checks if version is available.
    /// </summary>
    /// <returns>Returns true if version found</returns>
    bool CheckSwarmVersionAvailable(out string foundVersion);

    /// <summary>
    /// True when the installed version is older than the required one.
    /// </summary>
    bool CheckSwarmIsOlder(string requiredVersion);
}
