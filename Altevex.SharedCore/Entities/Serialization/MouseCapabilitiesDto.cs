namespace Altevex.SharedCore.Entities.Serialization;

/// <summary>
/// Mouse block of the device metadata: the DPI range and step and the polling rates offered.
/// </summary>
public class MouseCapabilitiesDto
{
    public int DpiMax { get; set; }

    public int DpiMin { get; set; }

    public int DpiStep { get; set; }

    public int[] AvailablePollingrates { get; set; }
}
