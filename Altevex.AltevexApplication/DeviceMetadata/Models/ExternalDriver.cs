using System;

namespace Altevex.AltevexApplication.DeviceMetadata.Models;

/// <summary>
/// An external driver a device needs: its vendor, the required vendor version, the internal
/// version number and where it was last offered.
/// </summary>
public class ExternalDriver
{
    public string Vendor { get; set; }
    public int InternalVersion { get; set; }
    public string RequiredVendorVersion { get; set; }
    public Uri LastKnownLocation { get; set; }

    /// <summary>
    /// Shared entry for a device that needs no external driver.
    /// </summary>
    public static readonly ExternalDriver NoDriver = new();
}
