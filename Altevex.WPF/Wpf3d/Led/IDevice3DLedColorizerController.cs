using System;
using System.Collections.Generic;
using Altevex.SharedCore.Entities.LightingConfiguration;

namespace Altevex.WPF.Wpf3d.Led
{
    /// <summary>
    /// Colours the LEDs of the 3D devices: fixed colours, or continuous updates from the device's
    /// lighting.
    /// </summary>
    public interface IDevice3DLedColorizerController
    {
        void SetStaticAimoColors(Guid deviceId);

        /// <summary>
        /// Shows the device's custom LED colours.
        /// </summary>
        void SetStaticColors(Guid deviceId);

        void SetColors(Guid deviceId, IDictionary<int, LedColor> colors);

        void StopContinuousColoring(Guid deviceId);
    }
}
