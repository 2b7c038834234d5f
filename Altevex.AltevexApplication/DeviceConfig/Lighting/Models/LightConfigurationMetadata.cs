/*
 * Builds a device's lighting metadata from its static information: one Led per LED layer of the
 * main display, an optional scene theme, and two flags taken from the light capabilities.
 * FromDeviceMetadata maps the layers and hands them to the constructor, which copies them into a
 * read-only list. NoMetadata has no LEDs, no theme and both flags false.
 */
using System.Collections.Generic;
using System.Linq;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.AltevexApplication.DeviceMetadata.Models.DeviceDisplay;
using Altevex.AltevexApplication.Models;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.Lighting.Models
{
    public class LightConfigurationMetadata
    {
        public LightConfigurationMetadata(IEnumerable<Led> deviceLeds, AimoSceneModel aimoTheme, LightCapabilities lightCapabilities)
        {
            // Copies the sequence, so later changes to the caller's collection don't appear in
            // Leds. A null sequence throws ArgumentNullException from ToList.
            Leds = deviceLeds.ToList().AsReadOnly();
            AimoTheme = aimoTheme;
            // Without capabilities both flags are false, which NoMetadata relies on.
            if (lightCapabilities == null)
            {
                Configurable = false;
                HasCustomLightConfigurationCapabilitiy = false;
            }
            else
            {
                Configurable = lightCapabilities.LightCanBeConfigured;
                // Inverts the source's negative flag, so HasNoCustomLightCapability false gives
                // true here.
                HasCustomLightConfigurationCapabilitiy = !lightCapabilities.HasNoCustomLightCapability;
            }
        }

        /// <summary>
        /// Can the device configure it's colors
        /// </summary>
        public bool Configurable { get; set; }

        /// <summary>
        /// Gets or sets the aimo theme.
        /// </summary>
        /// <value>
        /// The aimo theme.
        /// </value>
        public AimoSceneModel AimoTheme { get; set; }

        public IReadOnlyCollection<Led> Leds { get; }

        /// <summary>
        /// The constructor never sets this, so it stays null until assigned.
        /// </summary>
        public List<uint> AvailableColorPresets { get; set; }

        public bool HasCustomLightConfigurationCapabilitiy { get; set; }

        public static LightConfigurationMetadata FromDeviceMetadata(
            StaticDeviceInformation deviceMetadata, AimoSceneModel aimoTheme)
        {
            // The object casts force a reference comparison with the shared Invalid instance. A
            // pipe that only equals it in value is still copied into a new LedPipe.
            var ledMetaData = deviceMetadata.MainDisplayData.LedLayers.Select(ledLayer => new Led
            {
                Number = ledLayer.Id,
                Position = new System.Drawing.Point(ledLayer.PosX, ledLayer.PosY),
                ConnectorLinePoints = ledLayer.ConnectorLinePoints,
                Pipe = (object)ledLayer.Pipe != (object)StaticLedPipeInformation.Invalid
                    ? new LedPipe
                    {
                        PosX = ledLayer.Pipe.PosX,
                        PosY = ledLayer.Pipe.PosY,
                        ShapeData = ledLayer.Pipe.ShapeData,
                        DirectionUp = ledLayer.Pipe.DirectionUp
                    }
                    : LedPipe.Invalid
            })?.ToList() ?? new List<Led>();

            return new LightConfigurationMetadata(ledMetaData, aimoTheme, deviceMetadata.LightCapabilities);
        }

        public static LightConfigurationMetadata NoMetadata = new LightConfigurationMetadata(
            new List<Led>(),
            null,
            null);
    }
}
