using System.Collections.Generic;

namespace Altevex.AltevexApplication.DeviceMetadata.Models;

/// <summary>
/// A sprite sheet image (file name without folder) with its size, the scale it is drawn at and
/// its animation frames.
/// </summary>
public class SpriteSheetData
{
    public string Filename { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public float Scale { get; set; }
    public List<SpriteFrame> Frames { get; set; } = new();
}

/// <summary>
/// One frame of a sprite sheet: the source rectangle in the sheet and the offset it is drawn at.
/// </summary>
public class SpriteFrame
{
    public int SourceX { get; set; }
    public int SourceY { get; set; }
    public int SourceWidth { get; set; }
    public int SourceHeight { get; set; }
    public int OffsetX { get; set; }
    public int OffsetY { get; set; }
}
