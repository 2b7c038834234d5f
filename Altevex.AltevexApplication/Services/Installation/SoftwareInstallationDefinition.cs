namespace Altevex.AltevexApplication.Services.Installation;

/// <summary>
/// Where an installed program's registry entry is found and how it is recognised: the uninstall
/// root key, the value holding the display name with a regular expression it must match, and the
/// value holding the version with a regular expression whose first group extracts it.
/// </summary>
public class SoftwareInstallationDefinition
{
    public string RootPath { get; set; }
    public string DisplayNameKey { get; set; }
    public string DisplayNameTest { get; set; }
    public string DisplayVersionKey { get; set; }
    public string DisplayVersionExtractionRegEx { get; set; }
}
