namespace Altevex.AltevexApplication.DeviceMetadata.Models;

/// <summary>
/// Has no members yet, so it carries no mousepad data.
/// </summary>
public class StaticMousepadInformation
{
}
