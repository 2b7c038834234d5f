/*
 * Carries an LED pipe's position, shape data and up-or-down direction, the same fields as
 * StaticLedPipeInformation.
 */
using Altevex.SharedCore.Entities.Serialization;

namespace Altevex.AltevexApplication.DeviceMetadata.Models.Serialization;

public class LedPipeDto
{
    public int PosX { get; set; }
    public int PosY { get; set; }
    public string ShapeData { get; set; }
    public bool DirectionUp { get; set; }
}
