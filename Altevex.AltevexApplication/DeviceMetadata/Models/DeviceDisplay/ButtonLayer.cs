/*
 * Describes one button shown on a device display: its outline strings, position and optional
 * connector line points. Name is the button outline, ZIndex is always null and Pipe is always
 * StaticLedPipeInformation.Invalid, so a button has no LED pipe.
 */
using System.Collections.Generic;
using Altevex.AltevexApplication.DeviceMetadata.Models;

namespace Altevex.AltevexApplication.DeviceMetadata.Models.DeviceDisplay;

public class ButtonLayer : IDeviceDisplayLayer
{
    public ButtonLayer(int id, string buttonOutline, string alternativeOutline, int posX, int posY,
        List<int> connectorLinePoints = null)
    {
        Id = id;
        ButtonOutline = buttonOutline;
        AlternativeButtonOutline = alternativeOutline;
        PosX = posX;
        PosY = posY;
        // Stays null when the caller omits the connector points.
        ConnectorLinePoints = connectorLinePoints;
    }

    public string ButtonOutline { get; }
    public string AlternativeButtonOutline { get; }
    public string Name => ButtonOutline;
    public int Id { get; }
    public int? ZIndex => default;

    public int PosX { get; }
    public int PosY { get; }
    public List<int> ConnectorLinePoints { get; }


    public StaticLedPipeInformation Pipe => StaticLedPipeInformation.Invalid;
}
