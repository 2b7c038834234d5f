using System.Collections.Generic;

namespace Altevex.AltevexApplication.DeviceMetadata.Models.DeviceDisplay;

/// <summary>
/// A generic image layer (LED or key), placed at an X/Y position; Name is its image file name.
/// </summary>
public class DisplayLayer : IDeviceDisplayLayer
{
    public DisplayLayer(int id, string assetFile, int positionX, int positionY, List<int> connectorLinePoints = null,
        int animationOffset = 0, List<int> animationPositionsOffsetList = null)
    {
        Id = id;
        Name = assetFile;
        PosX = positionX;
        PosY = positionY;
        ConnectorLinePoints = connectorLinePoints;
        AnimationOffset = animationOffset;
        AnimationPositionsOffsetList = animationPositionsOffsetList;
    }

    public int Id { get; }
    public string Name { get; }
    public int PosX { get; }
    public int PosY { get; }
    public List<int> ConnectorLinePoints { get; }

    /// <summary>
    /// Index of the animation frame set the layer follows, and the layer's offsets per frame.
    /// </summary>
    public int AnimationOffset { get; }
    public List<int> AnimationPositionsOffsetList { get; }

    /// <summary>
    /// The layer's LED pipe; the shared Invalid placeholder when it has none.
    /// </summary>
    public StaticLedPipeInformation Pipe { get; set; } = StaticLedPipeInformation.Invalid;
}
