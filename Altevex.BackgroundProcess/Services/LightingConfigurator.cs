using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.Extentions;
using Altevex.BackgroundProcess.IlluminationEffects;
using Altevex.BackgroundProcess.Metadata;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.SharedCore.Entities.Serialization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace Altevex.BackgroundProcess.Services
{
    public class LightingConfigurator : ILightingConfigurator
    {
        private readonly ILogger<LightingConfigurator> _logger;
        private readonly IEffectHandler _effectHandler;
        private readonly ILocalDeviceConfigurationCache _localConfigurationCache;


        /// <summary>
        /// Each semaphore allows the resource within only to be locked for access. Significant for when X number of devices on your machine run their first-time initialization at the same time, all get put into the semaphore which allows only one operation in at a time. Used in RunFirstTimeDeviceInitialization function. 
        /// Key: Pid of device calling the dll to start the firmware
        /// Value: SemaphoreSlim that is initialized with 1 entry
        /// </summary>
        private static readonly ConcurrentDictionary<int, SemaphoreSlim> _configurationCacheStorageSemaphore = new ConcurrentDictionary<int, SemaphoreSlim>();

        /// <summary>
        /// Cached flag determining if this system has called the lighting dll already. 
        /// K: PID of device calling
        /// V: True/False has already been called for device. 
        /// </summary>
        private static readonly ConcurrentDictionary<int, Boolean> _lightConfigDllInitializations = new ConcurrentDictionary<int, Boolean>();

        private static readonly SemaphoreSlim _firmwareCommDllSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Store devices that are currently attempting to batch call to the firmware. 
        /// K: PID of device calling the firmware comm dll
        /// V: SemaphoreSlim to only allowe one call at a time.
        /// </summary>
        private static readonly ConcurrentDictionary<int, SemaphoreSlim> _deviceBatchConfigureSemaphore = new ConcurrentDictionary<int, SemaphoreSlim>();

        public LightingConfigurator(ILogger<LightingConfigurator> logger,
            IEffectHandler effectHandler,
            ILocalDeviceConfigurationCache localConfigurationCache)
        {
            _logger = logger;
            _effectHandler = effectHandler;
            _localConfigurationCache = localConfigurationCache;
        }


        /// <summary>
        /// Retrieve the entire device lighting configuration. 
        /// </summary>
        /// <param name="fwComm"></param>
        /// <param name="metadata"></param>
        /// <returns></returns>
        public async Task<DeviceLightConfiguration> GetConfiguration(IFirmwareCommunication fwComm, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata)
        {
            var leds = metadata.Resource.LightCapabilities.Aimo.LedPositions;

            var currentLightEffect = (LightEffectType)await fwComm.GetLightEffect();

            // Check for noneon configuration dll existence. right now this is only a windows lighting thing that needs to be ran whenever a light config is requested. Do a very simple get light effect to make sure the firmware is ready.
            if (metadata.Resource.DeviceFamily == DeviceFamily.Aspire)
            {
                var (defaultConfiguration, existedBeforehand) = await GetOrInitCachedConfig(metadata.Resource);

                if (existedBeforehand == false)
                {
                    // On the first call this pushes the default configuration to the firmware and
                    // caches it. The method then carries on and returns values read back from the
                    // device, not the defaults.
                    await RunFirstTimeDeviceInitialization(metadata.Resource.PID.PidStringToInt(), fwComm, metadata.Resource, defaultConfiguration);
                }
                else
                {
                    return defaultConfiguration;
                }

            }

            // combine non-custom light settings
            var brightness = await fwComm.GetLightBrightness();

            // This value is clamped to 1..255 so the division below cannot be by zero. For
            // example, a firmware brightness of 128 with a maximum of 255 gives a Value of about
            // 0.502.
            var maxBrightness = Math.Clamp(metadata.Resource.LightCapabilities?.MaxBrightnessValue ?? 255, 1, 255);

            var illuminationIntensity = new IlluminationIntensity
            {
                MaxIlluminationIntensity = maxBrightness,
                Value = (double)brightness / maxBrightness,
                Active = brightness > 0
            };

            var configuredLightMode = currentLightEffect == (LightEffectType)LightEffectType.GameZoneSync
                ? LightConfigMode.AimoSync
                : LightConfigMode.Custom;

            // combine custom ligth setting
            var customLightSettings = new CustomLightSettings
            {
                EffectType = currentLightEffect != (LightEffectType)LightEffectType.GameZoneSync ? currentLightEffect : LightEffectType.Breathe,
                EffectSpeed = (double)(await fwComm.GetLightSpeed()) / fwComm.MaxLightEffectSpeed,
                LedColors = await GetLedColors(leds, fwComm),
                AvailableEffects = metadata.Resource.LightCapabilities.FirmwareEffects
            };
            return new DeviceLightConfiguration(configuredLightMode, customLightSettings)
            {
                IlluminationIntensity = illuminationIntensity
            };
        }

        /// <summary>
        /// Method to change general illumination intensity for a device
        /// </summary>
        /// <param name="fwComm"></param>
        /// <param name="illuminationIntensityChange"></param>
        /// <param name="metadata"></param>
        /// <returns></returns>
        public async Task ChangeIlluminationIntensity(IFirmwareCommunication fwComm, IlluminationIntensity illuminationIntensityChange, BackgroundServiceMetadataDto metadata)
        {
            var brightness = illuminationIntensityChange.GetIntensityValueOnFirmwareScale();

            if (metadata.DeviceFamily == DeviceFamily.Aspire)
            {
                // Aspire machines need the dll initialized & loaded for direct set capabilities
                await InitializeConfigurationDll(metadata.PID.PidStringToInt(), fwComm, metadata).ConfigureAwait(false);

                // if we're setting the entire configuration - we need not update the db with the "SetBrightness" call after this (aimo sync removes illumination) (custom light configuration change will store it's own configurations, so it shouldn't be stored here in the cache)

                // Stopping cache storing on mode controlled via raw color change setting
                var (currentConfig, _) = await GetOrInitCachedConfig(metadata);

                // In AimoSync mode the brightness is sent to the firmware but not written to the
                // cached configuration.
                if (currentConfig.ConfiguredLightMode != LightConfigMode.AimoSync)
                {
                    // The cached value is clamped to 0..1. The firmware brightness above is
                    // computed from the unclamped input.
                    currentConfig.IlluminationIntensity.Value = Math.Clamp(illuminationIntensityChange.Value, 0, 1);
                    await _localConfigurationCache.StoreLightConfigurationInCache(metadata.PID, currentConfig).ConfigureAwait(false);
                }

                await fwComm.SetLightBrightness(brightness).ConfigureAwait(false);
            }
            else
            {
                await fwComm.SetLightBrightness(brightness);
            }
        }

        /// <summary>
        /// Method to change speed configuration for a device
        /// </summary>
        /// <param name="fwComm"></param>
        /// <param name="speedConfigurationChange"></param>
        /// <param name="metadata"></param>
        /// <returns></returns>
        public async Task ChangeSpeedConfiguration(IFirmwareCommunication fwComm,
            LightEffectSpeedConfigurationChange speedConfigurationChange,
            BackgroundServiceMetadataDto metadata)
        {
            // speed in firmware calls is represented as a number between 1-11
            var iSpeed = 1 + (int)(speedConfigurationChange.Speed * 10);

            if (metadata.DeviceFamily == DeviceFamily.Aspire)
            {
                await InitializeConfigurationDll(metadata.PID.PidStringToInt(), fwComm, metadata);

                var (currentConfig, _) = await GetOrInitCachedConfig(metadata).ConfigureAwait(false);

                currentConfig.CustomLightSettings.EffectSpeed = speedConfigurationChange.Speed;

                await _localConfigurationCache.StoreLightConfigurationInCache(metadata.PID, currentConfig).ConfigureAwait(false);

                await fwComm.SetLightSpeed(iSpeed).ConfigureAwait(false);
                return;
            }

            await fwComm.SetLightSpeed(iSpeed);
        }

        /// <summary>
        /// Method to change effect configuration for a device
        /// </summary>
        /// <param name="fwComm"></param>
        /// <param name="devicePid"></param>
        /// <param name="effectConfigurationChange"></param>
        /// <param name="metadata"></param>
        /// <returns></returns>
        public async Task ChangeEffectConfiguration(IFirmwareCommunication fwComm, string devicePid, LightEffectConfigurationChange effectConfigurationChange, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata)
        {
            // for aimosync we want to start our own application for the device specifically
            if (effectConfigurationChange.LightEffect == LightEffectType.GameZoneSync)
            {
                await this.StartAimoForDevice(devicePid, metadata);
            }
            else
            {

                var res = metadata.Resource;

                // if we have other effect types we need to stop our effecthandler app for the specific device again when we are no longer working with Mode = aimo sync
                await _effectHandler.Stop(devicePid);

                if (res.DeviceFamily == DeviceFamily.Aspire)
                {
                    // Aspire machines need the dll initialized & loaded for direct set capabilities
                    await InitializeConfigurationDll(res.PID.PidStringToInt(), fwComm, res).ConfigureAwait(false);

                    var (config, _) = await GetOrInitCachedConfig(res);

                    // we can safely set the effect as current effect because the mode will now be set to custom in SetLightMode
                    config.CustomLightSettings.EffectType = effectConfigurationChange.LightEffect;
                    // The mode is forced to Custom, so the effect type just set is the one
                    // BatchSetDeviceLightConfiguration sends, rather than GameZoneSync.
                    config.SetLightMode(LightConfigMode.Custom);

                    // we have a set configuration and it is in the cache, send device-level commands to set into embedded firmware
                    await _localConfigurationCache.StoreLightConfigurationInCache(res.PID, config);
                    await BatchSetDeviceLightConfiguration(res.PID.PidStringToInt(), fwComm, config, res);

                    return;
                }

                await fwComm.SetLightEffect((int)effectConfigurationChange.LightEffect);
            }
        }

        /// <summary>
        /// Method to change color configuration for a device
        /// </summary>
        /// <param name="fwComm"></param>
        /// <param name="colorConfigurationChange"></param>
        /// <param name="metadata"></param>
        /// <returns></returns>
        public async Task ChangeColorConfiguration(IFirmwareCommunication fwComm, LightColorConfigurationChange colorConfigurationChange, BackgroundServiceMetadataDto metadata)
        {
            var sortedLeds = colorConfigurationChange.Leds.ToList().OrderBy(x => x.Number);

            // Can only handle continious led numbers, throw if we don't have that, this would iimply erroroneous data from client
            if (!sortedLeds.Select(x => x.Number).SequenceEqual(Enumerable.Range(0, sortedLeds.Count())))
            {
                throw new ArgumentException("Number of Leds are not Continuous");
            }

            var colors = sortedLeds.Select(l => l.Color);

            if (metadata.DeviceFamily == DeviceFamily.Aspire)
            {
                await InitializeConfigurationDll(metadata.PID.PidStringToInt(), fwComm, metadata).ConfigureAwait(false);

                var currentConfig = (await GetOrInitCachedConfig(metadata)).Item1;

                // The cache is keyed by LED number. This throws on duplicate numbers, which the
                // check above already rules out.
                currentConfig.CustomLightSettings.LedColors = sortedLeds.ToDictionary(x => x.Number);
                await _localConfigurationCache.StoreLightConfigurationInCache(metadata.PID, currentConfig);

                // first promise the device with direct control
                // order color matters here for direct set commands
                var allColsList = new List<byte>();
                colors.ToList().ForEach(col => { allColsList.Add(col.R); allColsList.Add(col.G); allColsList.Add(col.B); });

                await fwComm.SetLedDirectControl(true);
                await Task.Delay(10);
                await fwComm.UpdateLed(allColsList.ToArray());
                await Task.Delay(10);
                await fwComm.SetLedDirectControl(false);
                await Task.Delay(10);
            }
            else
            {
                var reds = colors.Select(col => col.R).ToArray();
                var greens = colors.Select(col => col.G).ToArray();
                var blues = colors.Select(col => col.B).ToArray();
                var alphas = colors.Select(col => col.A).ToArray();

                await fwComm.SetLedData(reds, greens, blues, alphas);
            }
        }

        /// <summary>
        /// Method to start aimosync application for a device
        /// </summary>
        /// <param name="devicePid"></param>
        /// <param name="metadata"></param>
        /// <returns></returns>
        private async Task StartAimoForDevice(string devicePid, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata)
        {
            // If metadata is missing, the failure is only logged and the method returns. The
            // caller gets no exception.
            if (metadata == null || metadata.Resource == null)
            {
                _logger.LogError($"No resource for {devicePid} could be found");
                return;
            }

            var res = metadata.Resource;

            // always store this mode in the cache for aimosync
            if (metadata.Resource.DeviceFamily == DeviceFamily.Aspire)
            {
                var (config, _) = await GetOrInitCachedConfig(metadata.Resource);
                config.SetLightMode(LightConfigMode.AimoSync);
                await _localConfigurationCache.StoreLightConfigurationInCache(res.PID, config);
            }

            var device = new LightingDevice(
                pid: devicePid.PidStringToInt(),
                donglePid: res.DonglePid.PidStringToInt(),
                firmwareVersion: res.Version,
                pathToDlls: metadata.PathToPlatformDllRoot,
                deviceAudioBackendDll: res.Dll,
                usbMapping: res.LightCapabilities.Aimo.LedPositions.OrderBy(x => x.Id).Select(led => new Point(led.X, led.Y)).ToList(),
                originalImageDimension: new Size(res.LightCapabilities.Aimo.OriginalWidth, res.LightCapabilities.Aimo.OriginalHeight),
                corePluginRectangle: new Rectangle(res.LightCapabilities.Aimo.X, res.LightCapabilities.Aimo.Y, res.LightCapabilities.Aimo.Width, res.LightCapabilities.Aimo.Height));

            await _effectHandler.Start(new AimoEffect(), device);
        }

        /// <summary>
        /// Method to run initial lighting configuration for a device
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="comm"></param>
        /// <param name="newDeviceConfig"></param>
        /// <param name="deviceMetadata"></param>
        /// <returns></returns>
        private async Task RunFirstTimeDeviceInitialization(int pid, IFirmwareCommunication comm, BackgroundServiceMetadataDto deviceMetadata, DeviceLightConfiguration newDeviceConfig)
        {
            _logger.LogInformation($"Running first-time configuration initialization for device '{deviceMetadata.PID}'");

            // A new SemaphoreSlim is built on every call even when the PID already has one.
            // GetOrAdd keeps only the first, so all callers for a PID share the same instance.
            var semaphore = _configurationCacheStorageSemaphore.GetOrAdd(pid, new SemaphoreSlim(1));
            await semaphore.WaitAsync();

            try
            {
                // The flag is checked only after the semaphore is taken. A caller that waited
                // behind a finished initialisation returns at once instead of sending the defaults
                // a second time.
                if (_lightConfigDllInitializations.TryGetValue(pid, out var initialized) && initialized == true)
                {
                    return;
                }

                // First call to the DLL indicating the app is now running
                await BatchSetDeviceLightConfiguration(pid, comm, newDeviceConfig, deviceMetadata);

                await _localConfigurationCache.StoreLightConfigurationInCache(deviceMetadata.PID, newDeviceConfig);

                // The flag is set only after both the batch send and the cache store succeed. If
                // either throws, the catch below only logs, and the next call will attempt
                // initialisation again.
                _lightConfigDllInitializations.AddOrUpdate(pid, true, (_, __) => true);
            }
            catch (Exception e)
            {
                // Exceptions are swallowed here, so GetConfiguration goes on to read from the
                // firmware even if initialisation failed.
                _logger.LogError(e, $"Error occured during first-time device setup.");
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Batch set device light configuration 
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="fwComm"></param>
        /// <param name="currentConfig"></param>
        /// <param name="metadata"></param>
        /// <returns></returns>
        private async Task BatchSetDeviceLightConfiguration(int pid, IFirmwareCommunication fwComm, DeviceLightConfiguration currentConfig, BackgroundServiceMetadataDto metadata)
        {
            // get or create a semaphore object specifically for this devicLightConfigr instance, and await until we are able to batch send configurations to device from a certain source
            var semaphore = _deviceBatchConfigureSemaphore.GetOrAdd(pid, new SemaphoreSlim(1));
            // One semaphore per PID serialises batch sends, so concurrent callers for the same
            // device cannot interleave batch-enable and direct-control sequences. Different PIDs
            // still run in parallel.
            await semaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                // In AimoSync mode the stored custom effect type is ignored and GameZoneSync is
                // sent, so switching back to Custom later restores the earlier effect.
                var lightEffect = currentConfig.ConfiguredLightMode == LightConfigMode.AimoSync ? (int)LightEffectType.GameZoneSync : (int)currentConfig.CustomLightSettings.EffectType;

                var reds = currentConfig.CustomLightSettings.LedColors.Select(col => col.Value.Color.R).ToArray();
                var greens = currentConfig.CustomLightSettings.LedColors.Select(col => col.Value.Color.G).ToArray();
                var blues = currentConfig.CustomLightSettings.LedColors.Select(col => col.Value.Color.B).ToArray();
                var alphas = currentConfig.CustomLightSettings.LedColors.Select(col => col.Value.Color.A).ToArray();

                // Start batch enable
                await fwComm.SetBatchEnable(true);

                await fwComm.SetLightEffect(lightEffect);
                await fwComm.SetLightSpeed(currentConfig.CustomLightSettings.GetEffectSpeedWithFirmwareScale());
                await fwComm.SetLightBrightness(currentConfig.IlluminationIntensity.GetIntensityValueOnFirmwareScale());

                // The LED data doesn't actually batch - but it needs to be there for the DLL to function on the first call
                await fwComm.Apply();
                // LED data is sent after Apply and before batch mode is switched off. The effect,
                // speed and brightness above are the batched part; these colours are written
                // straight away.
                await fwComm.SetLedData(reds, greens, blues, alphas);

                // End batch enable
                await fwComm.SetBatchEnable(false);

                await Task.Delay(10);

                // Workaround for Aspire machines to actually make the lighting take effect
                if (metadata.DeviceFamily == DeviceFamily.Aspire)
                {
                    // first promise the device with direct control
                    // order color matters here for direct set commands
                    var allColsList = new List<byte>();
                    // Colours are sent ordered by LED number because direct-set commands take one
                    // R, G, B triple per LED by position. Alpha is left out, so the array length
                    // is three times the LED count.
                    currentConfig.CustomLightSettings.LedColors.OrderBy(key => key.Key).Select(x => x.Value).ToList()
                        .ForEach(col => { allColsList.Add(col.Color.R); allColsList.Add(col.Color.G); allColsList.Add(col.Color.B); });

                    // Direct control is switched on, the colours are pushed, and then it is
                    // switched off, with a 10 ms pause after each step. Changing this order or
                    // dropping the delays changes what the firmware receives between steps.
                    await fwComm.SetLedDirectControl(true);
                    await Task.Delay(10);
                    await fwComm.UpdateLed(allColsList.ToArray());
                    await Task.Delay(10);
                    await fwComm.SetLedDirectControl(false);
                    await Task.Delay(10);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Error during a batch apply operation on device with pid {pid}");
                // The error is logged and rethrown so the caller sees the failure. The finally
                // block still releases the semaphore, so a failing device does not block later
                // batches.
                throw;
            }
            finally
            {
                semaphore.Release();
            }
        }


        /// <summary>
        /// Method to initialize a configuration dll for a device
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="fwComm"></param>
        /// <param name="metadata"></param>
        /// <returns></returns>
        private async Task InitializeConfigurationDll(int pid, IFirmwareCommunication fwComm, BackgroundServiceMetadataDto metadata)
        {
            var (currentConfig, _) = await GetOrInitCachedConfig(metadata);

            await BatchSetDeviceLightConfiguration(pid, fwComm, currentConfig, metadata);
        }

        /// <summary>
        /// Method to get or initialize a device configuration cache from metadata for a device
        /// </summary>
        /// <param name="metadata"></param>
        /// <returns></returns>
        private async Task<(DeviceLightConfiguration config, Boolean existedInCache)> GetOrInitCachedConfig(BackgroundServiceMetadataDto metadata)
        {
            var cachedConfig = await _localConfigurationCache.GetCachedLightConfiguration(metadata.PID);

            // if there is a non-empty configuration, we do not care about Metadata defaults
            if (cachedConfig != DeviceLightConfiguration.NotFound)
            {
                return (cachedConfig, true);
            }

            // If no configuration in cache, we create default configuration from metadata
            var defaultLedColors = metadata.LightCapabilities.Aimo.LedPositions
                .ToDictionary(x => x.Id, x => new LedColor(x.Id, new Color()));

            var customEffectSettings = new CustomLightSettings
            {
                AvailableEffects = metadata.LightCapabilities.FirmwareEffects,
                EffectType = LightEffectType.Static,
                EffectSpeed = 0.5,
                LedColors = defaultLedColors
            };

            return (new DeviceLightConfiguration(LightConfigMode.Custom, customEffectSettings)
            {
                IlluminationIntensity = new IlluminationIntensity
                {
                    Active = true,
                    Value = 0.8
                }
            }, false);
        }


        /// <summary>
        /// Gets a dictionary of LED colors from a list of LEDs and a firmware communication
        /// </summary>
        /// <param name="leds"></param>
        /// <param name="fwComm"></param>
        /// <returns></returns>
        private async Task<Dictionary<int, LedColor>> GetLedColors(List<AimoLedDto> leds, IFirmwareCommunication fwComm)
        {
            // The request is sized by the highest LED Id plus one, so gaps in the Ids are covered.
            // This throws if the list is empty.
            var rawLedColors = await fwComm.GetLedData(leds.Select(l => l.Id).Max() + 1) ?? new List<Color>();

            // Each LED takes the colour at the index of its Id; LEDs whose Id lies outside the
            // returned data are left out. If the firmware returns null, the result is an empty dictionary.
            var colorList = rawLedColors.ToList();
            return leds.Where(l => l.Id >= 0 && l.Id < colorList.Count)
                       .ToDictionary(l => l.Id, l => new LedColor(l.Id, colorList[l.Id]));
        }
    }
}
