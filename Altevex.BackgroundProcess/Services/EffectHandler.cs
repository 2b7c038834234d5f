/*
 * Drives a frame-based lighting effect across a set of devices on its own thread. Start fits each
 * device's LED positions to the effect's frame size, switches the devices to direct LED control
 * and launches a loop. Each pass of the loop updates the effect, samples its color grid at every
 * LED position, sends the RGB bytes to each device, then sleeps for the effect's frame time. The
 * token source, current effect and device list are shared between the public methods and that
 * loop. Stop cancels the loop and hands LED control back, and adding or removing a device restarts
 * the effect with the changed list.
 */
namespace Altevex.BackgroundProcess.Services
{
    using Altevex.BackgroundProcess.Abstractions;
    using Altevex.BackgroundProcess.IlluminationEffects;
    using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Extensions;
    using Altevex.SharedCore.Abstractions;
    using Altevex.SharedCore.Entities;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;

    public class EffectHandler : IEffectHandler
    {
        #region Fields

        private const int AimoFxId = 9;
        private const int ColorWaveId = 10;
        private const int QueueSize = 5;
        private readonly ILogger<EffectHandler> _logger;
        private CancellationTokenSource _effectCancellationTokenSource;
        private Thread _effectThread;
        private EffectBase _currentEffect;
        /// <summary>
        /// Shared with the render loop, which walks over a copy of it each pass.
        /// </summary>
        private List<LightingDevice> _devices = new List<LightingDevice>();
        private FixedSizeQueue<Color[,]> _renderQueue;
        private IDeviceHandler _deviceHandler;

        #endregion Fields

        #region Constructors

        public EffectHandler(IDeviceHandler deviceHandler, ILogger<EffectHandler> logger)
        {
            _renderQueue = new FixedSizeQueue<Color[,]>(QueueSize);
            _deviceHandler = deviceHandler;
            _logger = logger;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Adds the device only if no listed device has the same Pid. A running effect is stopped
        /// first because the list-based Start returns early while running, then the effect restarts
        /// over the whole list.
        /// </summary>
        public async Task Start(EffectBase effect, LightingDevice device)
        {
            if (!_devices.Any(x => x.Pid == device.Pid))
            {
                if (IsRunning())
                {
                    // ReSharper disable once MethodSupportsCancellation
                    await Stop();
                }

                _devices.Add(device);
                await Start(effect, _devices);
            }
        }

        /// <summary>
        /// Does nothing while an effect runs. Otherwise it keeps the given list as the shared
        /// device list and scales each device's LED positions into the effect's frame before
        /// enabling direct control and starting the loop thread.
        /// </summary>
        public async Task Start(EffectBase effect, List<LightingDevice> devices)
        {
            if (IsRunning())
            {
                return;
            }

            _effectCancellationTokenSource = new CancellationTokenSource();
            _devices = devices;

            foreach (var dev in _devices)
            {
                dev.ResizedLedPositions = dev.LedPositions.FitIntoFrame(dev.OriginalSize, effect.FrameSize);
            }

            _currentEffect = effect;
            await SetDirectLedControl(devices, true);
            _effectThread = new Thread(async () => { await EffectLoop(_effectCancellationTokenSource.Token); });
            _effectThread.Start();
        }

        public async Task Stop()
        {
            await Stop(_devices);
        }

        /// <summary>
        /// The pid string is matched against either the device Pid or its dongle Pid. Only when an
        /// effect runs and a match exists, LED control is released for all devices, the device is
        /// dropped and the effect restarts on the rest.
        /// </summary>
        public async Task Stop(string devicePid)
        {
            var deviceToStop = _devices.FirstOrDefault(x => x.Pid == PidConverter.PidStringToInt(devicePid) || x.DonglePid == PidConverter.PidStringToInt(devicePid));
            if (IsRunning() && deviceToStop != null)
            {
                // ReSharper disable once MethodSupportsCancellation
                await Stop();
                _devices.Remove(deviceToStop);
                await Start(_currentEffect, _devices);
            }
        }

        /// <summary>
        /// Cancelling only signals the loop to end after its current pass, and direct control is
        /// released for the given devices even when nothing was running.
        /// </summary>
        public async Task Stop(List<LightingDevice> devices)
        {
            if (IsRunning())
            {
                _effectCancellationTokenSource.Cancel();
            } 

            if (devices != null)
            {
                await SetDirectLedControl(devices, false);
            }
        }

        /// <summary>
        /// Restarts with the last effect and device list, and does nothing if the loop still runs.
        /// </summary>
        public async Task Resume()
        {
            await Start(_currentEffect, _devices);
        }

        /// <summary>
        /// Returns the colors last projected for the device, one per LED in LED-position order.
        /// Single throws unless exactly one listed device has this Pid. Before any frame is
        /// rendered, an array of NumberOfLeds default colors, all channels zero, is returned.
        /// </summary>
        public Color[] GetColorsForDevice(int pid)
        {
            var device = _devices.Single(dev => dev.Pid == pid);
            if (device.DeviceRenderFrame != null)
            {
                return device.DeviceRenderFrame;
            }

            var blackFrame = new Color[device.NumberOfLeds];
            blackFrame.Initialize();
            return blackFrame;
        }

        private async Task EffectLoop(CancellationToken token)
        {
            try
            {
                await RenderEffectsUntilCancellation(token);
            }
            catch (Exception gex)
            {
                _logger.LogError(gex, "Ending effect loop execution and terminating host due to an unhandled error. See exception for details.");
                throw;
            }
        }

        private async Task RenderEffectsUntilCancellation(CancellationToken token)
        {
            _logger.LogDebug("Effect loop started.");
            while (!token.IsCancellationRequested)
            {
                try
                {
                    _currentEffect.Update();
                    // Cloning gives each pass a fixed snapshot of the grid, and ToList copies the
                    // device list so Start or Stop changing it cannot break the enumeration.
                    var effectFrame = (Color[,])_currentEffect.ColorFrame.Clone();
                    var devs = _devices.ToList();
                    foreach (var dev in devs)
                    {
                        try
                        {
                            dev.DeviceRenderFrame = ProjectToPoints(dev.ResizedLedPositions, effectFrame);
                            await RenderToDevice(dev);
                        }
                        catch (Exception gex)
                        {
                            // A failing device only loses this frame, and the remaining devices
                            // still render.
                            _logger.LogError(gex, "Error rendering frame to device.");
                            // continue rendering frames, proceed to the next device.
                            continue;
                        }
                    }

                    Thread.Sleep(_currentEffect.FrameTime);
                }
                catch (Exception gex)
                {
                    // A failure outside a single device skips the rest of this pass, including the
                    // sleep, so the next pass starts at once.
                    _logger.LogError(gex, "Error rendering frame to devices, skipping frame.");
                    // continue rendering frames, proceed to next frame.
                    continue;
                }
            }

            _logger.LogDebug("Effect loop stopped due to cancellation.");
        }

        /// <summary>
        /// Samples the grid in list order with X as the first index and Y as the second. For
        /// positions (0,0) and (3,1) the result is { frame[0,0], frame[3,1] }. A position outside
        /// the grid throws, and the caller catches that per device.
        /// </summary>
        private Color[] ProjectToPoints(List<Point> ledPositions, Color[,] frame)
        {
            var ret = new List<Color>();
            ledPositions.ForEach(led => { ret.Add(frame[led.X, led.Y]); });
            return ret.ToArray();
        }

        private async Task SetDirectLedControl(List<LightingDevice> devices, bool enable)
        {
            foreach (var device in devices)
            {
                // Devices matched by this Pid, directly or through their dongle, get the longer
                // command sequence below, with pauses between commands.
                if (device.Pid == 14907 || device.DonglePid == 14907)
                {
                    IFirmwareCommunication audioComm = await _deviceHandler.GetOrCreate(device.Pid, device.MainPid, device.DllPath, device.DllName, false);

                    Thread.Sleep(ColorWaveId);
                    if (!enable)
                    {
                        await audioComm.SetLedDirectControl(false);
                        Thread.Sleep(ColorWaveId);
                    }
                    else
                    {
                        // Enabling sets the effect, speed 8 and brightness 255 in one batch
                        // committed by Apply. Direct LED control is switched on only after the
                        // batch is closed.
                        await audioComm.SetBatchEnable(true);
                        await audioComm.SetLightEffect(AimoFxId);
                        await audioComm.SetLightSpeed(8);
                        await audioComm.SetLightBrightness(255);
                        await audioComm.Apply();
                        Thread.Sleep(ColorWaveId);
                        await audioComm.SetBatchEnable(false);
                        Thread.Sleep(ColorWaveId);
                        await audioComm.SetLedDirectControl(true);
                        Thread.Sleep(ColorWaveId);
                    }
                }
                else
                {
                    IFirmwareCommunication comm = await _deviceHandler.GetOrCreate(device.Pid, device.MainPid, device.DllPath, device.DllName, false).ConfigureAwait(false);
                    // Other devices get the effect id only when enabling, then direct control is
                    // switched on or off.
                    if (enable)
                    {
                        await comm.SetLightEffect(AimoFxId);
                    }
                    await comm.SetLedDirectControl(enable);
                }
            }
        }

        private async Task RenderToDevice(LightingDevice device)
        {
            var byteData = CreateByteArray(device.DeviceRenderFrame);
            // The communication object is fetched from the device handler for each device on every
            // frame.
            var comm = await _deviceHandler.GetOrCreate(device.Pid, device.MainPid, device.DllPath, device.DllName, false);
            await comm.UpdateLed(byteData);
        }

        /// <summary>
        ///     Creates a byte array according to a given frame (2D-colorarray of led colors)
        /// </summary>
        /// <param name="frame">Frame</param>
        /// <returns>Byte array</returns>
        private byte[] CreateByteArray(Color[] frame)
        {
            // Three bytes per LED in R, G, B order, with alpha dropped. Two LEDs, red then blue,
            // give { 255, 0, 0, 0, 0, 255 }.
            var byteFrame = new byte[frame.Length * 3];

            for (int i = 0; i < frame.Length; i++) //go through led list
            {
                byteFrame[i * 3] = frame[i].R; //write correct values at rgb numbers in array
                byteFrame[i * 3 + 1] = frame[i].G;
                byteFrame[i * 3 + 2] = frame[i].B;
            }

            return byteFrame;
        }

        private bool IsRunning()
        {
            // Running means a token source exists and has not been cancelled. After Stop, a new
            // Start is therefore allowed even before the old loop thread has exited.
            return _effectCancellationTokenSource != null && !_effectCancellationTokenSource.IsCancellationRequested;
        }

        #endregion Methods
    }
}
