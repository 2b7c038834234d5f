namespace Altevex.AltevexApplication.DeviceMetadata.Models;

/// <summary>
/// LED pipe placement used for display. Invalid stands for no pipe.
/// </summary>
public class StaticLedPipeInformation
{
    public int PosX { get; set; }
    public int PosY { get; set; }
    public string ShapeData { get; set; }

    /// <summary>
    ///     Indicates if the pipe actually points towards the top or the bottom direction
    /// </summary>
    public bool DirectionUp { get; set; }

    /// <summary>
    /// Shared mutable static instance, so changing its properties affects every layer returning it.
    /// </summary>
    public static StaticLedPipeInformation Invalid = new()
    {
        PosX = 0,
        PosY = 0,
        ShapeData = "",
        DirectionUp = true
    };
}
