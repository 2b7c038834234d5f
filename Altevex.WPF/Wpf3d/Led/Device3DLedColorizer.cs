/*
 * Feeds per-LED colours for one device to the 3D view controller, either once on request or
 * continuously from a render callback that pushes at most ten times per second. A background task
 * produces an Effect and stores it in _ledColors. Each push applies a sine pulse to non-static
 * effects and then starts the next task. Only LEDs whose event arguments changed since their last
 * push are sent. StartUpdating and StopUpdating bracket the continuous mode, and StopUpdating
 * resets the state so a later start resends every LED.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Threading.Tasks;
using Altevex.Controls.AltevexColors.Utils;
using Altevex.AltevexApplication.DeviceConfig.Lighting;
using Altevex.AltevexApplication.DeviceConfig.Lighting.Models;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.WPF.Wpf3d.Events;
using Altevex.WPF.Wpf3d.Utils;

namespace Altevex.WPF.Wpf3d.Led
{
    public class Device3DLedColorizer
    {
        /// <summary>
        /// A push needs at least 1 / Fps = 0.1 of accumulated deltaTime.
        /// </summary>
        private const int Fps = 10;
        private const int WaitForValidDataSec = 60;
        private readonly IDevice3DViewController _device3DViewController;
        private readonly ILightingConfigurator _lightingConfigurator;
        private readonly RenderUpdate _renderUpdate;

        private Effect _ledColors;
        private Task _updateLedColorTask;

        /// <summary>
        /// Reset only after a push, so it also measures how long no usable colours have arrived.
        /// </summary>
        private float _renderSecCount;
        /// <summary>
        /// Phase clock of the brightness pulse, restarted near each dark trough.
        /// </summary>
        private float _renderSecAnimCount;
        
        public bool Running { get; private set; }
        public Guid DeviceId { get; private set; }

        /// <summary>
        /// Last arguments sent for each LED id, used to skip pushes that would change nothing.
        /// </summary>
        private Dictionary<int, SetLEDColorEventArgs> _lastLedColorEvents = new Dictionary<int, SetLEDColorEventArgs>();
        public Device3DLedColorizer(IDevice3DViewController device3DViewController, ILightingConfigurator lightingConfigurator, Guid deviceId)
        {
            _device3DViewController = device3DViewController;
            _lightingConfigurator = lightingConfigurator;
            DeviceId = deviceId;
            _renderUpdate = new RenderUpdate(RenderUpdate);
        }

        public void StartUpdating()
        {
            StopUpdating();
            Running = true;
            StartUpdateLedColorsTask();
            _renderUpdate.Start();
        }

        public void StopUpdating()
        {
            _renderUpdate.Stop();

            // Pushes the current colours once more, without the pulse and with smooth transition,
            // before clearing them. Only LEDs that differ from their last push are sent.
            SetDevice3DLedColors(false, true);
            _ledColors = null;
            _renderSecCount = 0;
            _lastLedColorEvents.Clear();
            Running = false;
            _renderSecAnimCount = 0;
        }


        public async Task UpdateDevice3DLedColors()
        {
            StartUpdateLedColorsTask();

            // Awaits either the task just started or one already in flight, then pushes without
            // the pulse.
            await _updateLedColorTask;

            SetDevice3DLedColors(false, false);
        }

        private void SetDevice3DLedColors(bool enableEffect = true, bool smoothTransition = false)
        {
            if (_ledColors == null || _ledColors.LedColors == null || _ledColors.LedColors.Count == 0)
                return;

            double animationBrightness = 1.0;
            if (enableEffect)
            {
                if (_ledColors.Type != LightEffectType.Static)
                {
                    var speed = _ledColors.Speed != 0 ? _ledColors.Speed : 0.5;
                    // The pulse runs in [0,1] and starts at 0 because sin(3π/2) = -1. A Speed of 0
                    // is treated as 0.5, giving 0.5*0.5+0.3 = 0.55 Hz, one cycle about every 1.8
                    // s.
                    animationBrightness = 0.5 * (1 + Math.Sin(2 * Math.PI * (speed * 0.5 + 0.3) * _renderSecAnimCount + 3 * Math.PI / 2));
                }
            }

            foreach (var ledColor in _ledColors.LedColors)
            {
                var ledId = ledColor.Key;
                // Brightness scales the colour's alpha by the pulse: alpha 31 at full pulse gives
                // 31/255 ≈ 0.12.
                var lightArgument = new SetLEDColorEventArgs
                {
                    DeviceId = DeviceId,
                    Brightness = (float)(ledColor.Value.Color.A / 255f * animationBrightness),
                    LEDColor = ColorUtils.DrawingColorToMediaColor(ledColor.Value.Color),
                    LedID = ledId,
                    SmoothTransition = smoothTransition
                };

                // Equality is decided by SetLEDColorEventArgs.Equals; only a changed LED reaches
                // the view controller.
                if (!_lastLedColorEvents.ContainsKey(ledId) || !_lastLedColorEvents[ledId].Equals(lightArgument))
                {
                    _device3DViewController.SetLEDColor(lightArgument);
                    _lastLedColorEvents[ledId] = lightArgument;
                }
            }

            // Restarting the clock near the trough keeps it small, and the pulse continues from
            // dark.
            if (animationBrightness >= 0 && animationBrightness <= 0.02)
            {
                _renderSecAnimCount = 0;
            }
        }

        private bool RenderUpdate(float deltaTime)
        {
            _renderSecCount += deltaTime;
            _renderSecAnimCount += deltaTime;

            if (_renderSecCount >= (1.0 / Fps))
            {
                // Check if task is done
                if ((_updateLedColorTask?.IsCompleted ?? false) && _ledColors?.LedColors?.Count > 0)
                {
                    // Update the Lighting Devices
                    SetDevice3DLedColors();
                    // Reset only after a push, so this keeps growing while no colours arrive.
                    _renderSecCount = 0;

                    // Start next task
                    StartUpdateLedColorsTask();
                }
            }

            // Stop updating when no valid data is given after WaitForValidDataSec Seconds
            if (_renderSecCount > WaitForValidDataSec && _ledColors?.LedColors?.Count == 0)
            {
                // With _ledColors or its LedColors null the check is false; only an empty set held
                // for over 60 s stops the loop.
                StopUpdating();
            }

            return true;
        }

        private void StartUpdateLedColorsTask()
        {
            // At most one producer task runs; a call while one is in flight does nothing.
            if (_updateLedColorTask == null || _updateLedColorTask.IsCompleted)
            {
                _updateLedColorTask = Task.Run(async () =>
                {
                    var ledColors = await FakeSolidColors();
                    // The task writes _ledColors from a thread-pool thread; the render callback
                    // reads it only after IsCompleted.
                    return _ledColors = ledColors;
                });
            }
        }

        private async Task<Effect> FakeSolidColors()
        {
            // Always returns a static effect with LEDs 0 and 1 in white at alpha 31. It awaits
            // nothing, so it completes synchronously.
            return new Effect()
            {
                LedColors = new Dictionary<int, DeviceLedColor>()
                {
                    {  0,  new DeviceLedColor(null, Color.FromArgb(31, 255, 255, 255)) },
                    {  1,  new DeviceLedColor(null, Color.FromArgb(31, 255, 255, 255)) }
                },
                Speed = 0.5,
                Type = LightEffectType.Static
            };
        }
    }
}
