namespace Altevex.SharedCore.Entities.Serialization;

/// <summary>
/// One LED: its number and its position in the metadata's coordinate space.
/// </summary>
public class AimoLedDto
{
    public int Id { get; set; }

    public int X { get; set; }

    public int Y { get; set; }
}
