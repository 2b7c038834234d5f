/*
 * Describes one LED for drawing: its number, position, connector line points and a pipe shape.
 * Led.NotSpecified and LedPipe.Invalid stand in when no LED or pipe is given.
 * LightConfigurationMetadata assigns the shared Invalid instance to each layer without a pipe.
 */
using System.Collections.Generic;
using System.Drawing;
using Altevex.AltevexApplication.DeviceMetadata.Models;

namespace Altevex.AltevexApplication.DeviceConfig.Lighting.Models
{
    public class Led
    {
        /// <summary>
        ///     The actual LED number
        /// </summary>
        public int Number { get; set; }

        public Point Position { get; set; }

        /// <summary>
        ///     Gets or sets the list of connector line points.
        /// </summary>
        /// <value>The connector line points.</value>
        public List<int> ConnectorLinePoints { get; set; }

        public LedPipe Pipe { get; set; }

        /// <summary>
        /// Number keeps its default of 0, and the other properties get empty or invalid values
        /// rather than null.
        /// </summary>
        public static Led NotSpecified = new Led
        {
            Position = new Point(),
            ConnectorLinePoints = new List<int>(),
            Pipe = LedPipe.Invalid
        };
    }

    public class LedPipe
    {
        public int PosX { get; set; }
        public int PosY { get; set; }
        public string ShapeData { get; set; }
        public bool DirectionUp { get; set; }

        public static LedPipe Invalid = new LedPipe
        {
            PosX = 0,
            PosY = 0,
            ShapeData = "",
            DirectionUp = true
        };
    }
}
