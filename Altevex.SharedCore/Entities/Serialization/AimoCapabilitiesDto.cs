using System.Collections.Generic;

namespace Altevex.SharedCore.Entities.Serialization;

/// <summary>
/// Where the device's LEDs sit: positions in the metadata's own coordinate space of
/// OriginalWidth x OriginalHeight, and the rectangle (X, Y, Width, Height) the device takes in
/// the effect frame.
/// </summary>
public class AimoCapabilitiesDto
{
    public List<AimoLedDto> LedPositions { get; set; }

    public int OriginalWidth { get; set; }

    public int OriginalHeight { get; set; }

    public int X { get; set; }

    public int Y { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }
}
