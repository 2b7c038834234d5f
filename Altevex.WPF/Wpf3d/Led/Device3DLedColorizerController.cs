/*
 * Coordinates LED colouring of devices in the 3D view through direct one-shot colour sets and one
 * Device3DLedColorizer per device id. A direct set sends one SetLEDColorEventArgs per LED with a
 * fixed brightness, after stopping any running colorizer for that device so its loop does not
 * overwrite them. Continuous colouring and UpdateLedColors register the colorizer in
 * _ledColorizers, where later stop calls look it up by device id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Altevex.Controls.AltevexColors.Utils;
using Altevex.AltevexApplication.DeviceConfig.Lighting;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.WPF.Wpf3d.Events;

namespace Altevex.WPF.Wpf3d.Led
{
    public class Device3DLedColorizerController : IDevice3DLedColorizerController
    {
        /// <summary>
        /// Brightness used by the SetColors overload that takes no brightness.
        /// </summary>
        private const double StaticBrightness = 0.8;
        private readonly IDevice3DViewController _device3DViewController;
        private readonly ILightingConfigurator _lightingConfigurator;

        /// <summary>
        /// Entries are added by StartContinuousColoring and UpdateLedColors; stopping a colorizer
        /// keeps its entry.
        /// </summary>
        private readonly Dictionary<Guid, Device3DLedColorizer> _ledColorizers = new Dictionary<Guid, Device3DLedColorizer>();

        public Device3DLedColorizerController(IDevice3DViewController device3DViewController, ILightingConfigurator lightingConfigurator)
        {
            _device3DViewController = device3DViewController;
            _lightingConfigurator = lightingConfigurator;
        }

        public void SetStaticAimoColors(Guid deviceId)
        {
            // Twenty LEDs, ids 0 to 19, in two alternating colours: even ids get one and odd ids
            // the other.
            var colors = new Dictionary<int, LedColor>()
            {
                { 0, new LedColor(0, System.Drawing.Color.FromArgb(255,0,200)) },
                { 1, new LedColor(1, System.Drawing.Color.FromArgb(0,210,255)) },
                { 2, new LedColor(2, System.Drawing.Color.FromArgb(255,0,200)) },
                { 3, new LedColor(3, System.Drawing.Color.FromArgb(0,210,255)) },
                { 4, new LedColor(4, System.Drawing.Color.FromArgb(255,0,200)) },
                { 5, new LedColor(5, System.Drawing.Color.FromArgb(0,210,255)) },
                { 6, new LedColor(6, System.Drawing.Color.FromArgb(255,0,200)) },
                { 7, new LedColor(7, System.Drawing.Color.FromArgb(0,210,255)) },
                { 8, new LedColor(8, System.Drawing.Color.FromArgb(255, 0, 200)) },
                { 9, new LedColor(9, System.Drawing.Color.FromArgb(0, 210, 255)) },
                { 10,new LedColor(10, System.Drawing.Color.FromArgb(255, 0, 200)) },
                { 11,new LedColor(11, System.Drawing.Color.FromArgb(0, 210, 255)) },
                { 12,new LedColor(12, System.Drawing.Color.FromArgb(255, 0, 200)) },
                { 13,new LedColor(13, System.Drawing.Color.FromArgb(0, 210, 255)) },
                { 14,new LedColor(14, System.Drawing.Color.FromArgb(255, 0, 200)) },
                { 15,new LedColor(15, System.Drawing.Color.FromArgb(0, 210, 255)) },
                { 16,new LedColor(16, System.Drawing.Color.FromArgb(255, 0, 200)) },
                { 17,new LedColor(17, System.Drawing.Color.FromArgb(0, 210, 255)) },
                { 18,new LedColor(18, System.Drawing.Color.FromArgb(255, 0, 200)) },
                { 19,new LedColor(19, System.Drawing.Color.FromArgb(0, 210, 255)) }
            };

            SetColors(deviceId, colors);
        }

        /// <summary>
        /// Being async void, this can't be awaited and its exceptions don't reach the caller; the
        /// colours are set only after the configuration arrives.
        /// </summary>
        public async void SetStaticColors(Guid deviceId)
        {
            var deviceLightConfig = await _lightingConfigurator.GetConfiguration(deviceId);

            if (deviceLightConfig?.Configuration == null)
                return;
            
            // LedColors may be null here, and SetColors then returns without sending anything.
            SetColors(deviceId, deviceLightConfig.Configuration?.CustomLightSettings?.LedColors);
        }

        public void SetColors(Guid deviceId, IDictionary<int, LedColor> colors)
        {
            SetColors(deviceId, colors, StaticBrightness);
        }

        public void SetColors(Guid deviceId, IDictionary<int, LedColor> colors, double globalBrightness)
        {
            if (colors == null)
                return;

            // A colorizer made here because none is stored is not Running and is not added to
            // _ledColorizers.
            var ledColorizer = GetColorizerIfExist(deviceId) ?? new Device3DLedColorizer(_device3DViewController, _lightingConfigurator, deviceId);

            // Stops continuous updates so the render loop doesn't repaint over the colours sent
            // below.
            if (ledColorizer.Running)
            {
                ledColorizer.StopUpdating();
            }

            foreach (var led in colors)
            {
                // The LED id comes from LedColor.Number, not from the dictionary key.
                // SmoothTransition false applies each colour at once.
                var arg = new SetLEDColorEventArgs
                {
                    Brightness = globalBrightness,
                    DeviceId = deviceId,
                    LEDColor = ColorUtils.DrawingColorToMediaColor(led.Value.Color),
                    LedID = led.Value.Number,
                    SmoothTransition = false
                };

                _device3DViewController.SetLEDColor(arg);
            }
        }

        public void StartContinuousColoring(Guid deviceId)
        {
            var ledColorizer = GetColorizerIfExist(deviceId) ?? new Device3DLedColorizer(_device3DViewController, _lightingConfigurator, deviceId);
            // Registering lets later stop and update calls find this colorizer.
            _ledColorizers[deviceId] = ledColorizer;

            // A colorizer that is already running is left alone rather than restarted.
            if (!ledColorizer.Running)
            {
                ledColorizer.StartUpdating();
            }
        }

        public void StopContinuousColoring(Guid deviceId)
        {
            var ledColorizer = GetColorizerIfExist(deviceId);

            // Unknown devices and colorizers that are already stopped are ignored.
            if (ledColorizer?.Running == true)
            {
                ledColorizer.StopUpdating();
            }
        }

        public void StopAllContinuousColoring()
        {
            // StopContinuousColoring doesn't change _ledColorizers, so stopping while enumerating
            // it is allowed.
            foreach (var ledColorizer in _ledColorizers)
            {
                StopContinuousColoring(ledColorizer.Key);
            }
        }

        public async Task UpdateLedColors(Guid deviceId)
        {
            var ledColorizer = GetColorizerIfExist(deviceId) ?? new Device3DLedColorizer(_device3DViewController, _lightingConfigurator, deviceId);
            _ledColorizers[deviceId] = ledColorizer;

            // Waits for one colour fetch and push; continuous updating is neither started nor
            // stopped here.
            await ledColorizer.UpdateDevice3DLedColors();
        }

        /// <summary>
        /// Returns null when no colorizer is registered for the id.
        /// </summary>
        private Device3DLedColorizer GetColorizerIfExist(Guid deviceId)
        {
            if (_ledColorizers.ContainsKey(deviceId))
            {
                return _ledColorizers[deviceId];
            }

            return null;
        }
    }
}
