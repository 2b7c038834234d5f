/*
 * Immutable display data for one mouse button: an identifier, two outline strings, a position and
 * optional connector line points, exposed as an IDeviceDisplayLayer.
 */
using System.Collections.Generic;

namespace Altevex.AltevexApplication.DeviceMetadata.Models.DeviceDisplay
{
    /// <summary>
    /// Model representing a <see cref="MouseButtonLayer"/> for a device display.
    /// </summary>
    public class MouseButtonLayer : IDeviceDisplayLayer
    {
        /// <summary>
        /// connectorLinePoints defaults to null, so consumers must handle a missing line; the list
        /// is stored without being copied.
        /// </summary>
        public MouseButtonLayer(int id, string buttonOutline, string alternativeOutline, int posX, int posY, List<int> connectorLinePoints = null)
        {
            Id = id;
            ButtonOutline = buttonOutline;
            AlternativeButtonOutline = alternativeOutline;
            PosX = posX;
            PosY = posY;
            ConnectorLinePoints = connectorLinePoints;
        }

        public string ButtonOutline { get; }
        public string AlternativeButtonOutline { get; }
        /// <summary>
        /// Name returns the primary outline, so the two always match.
        /// </summary>
        public string Name => ButtonOutline;
        public int Id { get; }
        public int PosX { get; }
        public int PosY { get; }
        public List<int> ConnectorLinePoints { get; }
    }
}
