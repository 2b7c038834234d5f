/*
 * Reads and writes a device's lighting state (effect, speed, brightness and per-LED colors)
 * through IFirmwareCommunication, and behaves differently by device family. For most devices,
 * GetConfiguration reads live values from the firmware and the Change* methods write straight
 * through to it. For headsets and microphones, the stored profile configuration is used instead,
 * or a default built from metadata when the stored one is missing or does not match. Most changes
 * for these devices first re-send that whole configuration through
 * BatchSetDeviceLightConfiguration. First-time initialization pushes the configuration to the
 * device and writes it into the profile through the command channel; per-PID semaphores and flags
 * live in static dictionaries shared by every instance. Requests for the Aimo effect go to the
 * effect handler instead of the firmware.
 */
using System;
using System.Drawing;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.ConfigurationDefaults;
using Altevex.BackgroundProcess.IlluminationEffects;
using Altevex.BackgroundProcess.LightConfiguration.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Models;
using Altevex.BackgroundProcess.Metadata;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.SharedCore.Entities.Serialization;
using Altevex.SharedCore.Extensions;
using Altevex.SharedCore.Messaging.Channels;

namespace Altevex.BackgroundProcess.LightConfiguration.Services
{
    public class LightingConfigurator : ILightingConfigurator
    {
        private readonly ILogger<LightingConfigurator> _logger;
        private readonly IEffectHandler _effectHandler;
        private readonly IReadOnlyProfileRepository _profileRepository;
        /// <summary>
        /// Receives profile changes; this class writes to it only after a first-time device
        /// initialization, to persist the configuration it just pushed.
        /// </summary>
        private readonly ICommandChannelWriter<DeviceProfileChange> _channel;

        // Save Semaphores/DLLInit for each device so that devices can be configured for the devicePid
        /// <summary>
        /// This is needed so that the configuration process can occur in an atomic process
        /// </summary>
        private static readonly ConcurrentDictionary<int, SemaphoreSlim> _configurationCacheStorageSemaphore = new ConcurrentDictionary<int, SemaphoreSlim>();
        /// <summary>
        /// Marks PIDs whose first-time initialization finished. Being static, the flag is shared by
        /// all instances, and it is checked again inside the cache semaphore so concurrent callers
        /// push the default only once.
        /// </summary>
        private static readonly ConcurrentDictionary<int, bool> _lightConfigDllInitializations = new ConcurrentDictionary<int, bool>();
        /// <summary>
        /// Serializes batch sends per PID; acquisition times out after SemaphoreTimeoutMs so a
        /// stuck send cannot block callers forever.
        /// </summary>
        private static readonly ConcurrentDictionary<int, SemaphoreSlim> _deviceBatchConfigureSemaphore = new ConcurrentDictionary<int, SemaphoreSlim>();

        public LightingConfigurator(ILogger<LightingConfigurator> logger, IEffectHandler effectHandler,
            IReadOnlyProfileRepository profileRepository, ICommandChannelWriter<DeviceProfileChange> channel)
        {
            _logger = logger;
            _effectHandler = effectHandler;
            _profileRepository = profileRepository;
            _channel = channel;
        }

        // InitializeConfigurationDLL per device
        public async Task<DeviceLightConfiguration> GetConfiguration(IFirmwareCommunication fwComm,
            GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata)
        {

            // Devices without configurable lighting get the NoConfig sentinel, and no firmware
            // call is made.
            if (metadata.Resource.LightCapabilities is null || !metadata.Resource.LightCapabilities.LightCanBeConfigured)
            {
                return DeviceLightConfiguration.NoConfig;
            }

            List<AimoLedDto> leds = metadata.Resource.LightCapabilities.Aimo.LedPositions;

            // Read for every configurable device, though only the non-headset path below uses it.
            LightEffectType currentLightEffect = (LightEffectType)await fwComm.GetLightEffect();

            // Headset or Microphone
            if (metadata.Resource.DeviceFamily == DeviceFamily.Headset ||
                metadata.Resource.DeviceFamily == DeviceFamily.Microphone)
            {

                // Headsets and microphones take their state from the stored profile, not from the
                // firmware. When there is no valid stored config, the default is pushed and saved
                // before it is returned.
                var (knownConfig, dllInited) = await GetOrInitCachedConfig(metadata.Resource);

                if (!dllInited)
                {
                    // This call logs and swallows its own errors, so knownConfig is returned even
                    // if the push failed; the flag stays unset and a later call retries.
                    await RunFirstTimeDeviceInitialization(metadata.Resource.MainPid.PidStringToInt(), fwComm,
                            metadata.Resource, knownConfig);
                }

                return knownConfig;
            }
            
            int brightness = await fwComm.GetLightBrightness();
            // Clamping to 1..255 keeps the division below away from zero and caps the scale. For
            // example, a max of 100 and a firmware brightness of 50 give Value 0.5 and Active
            // true. A missing max becomes 255, and a max of 0 becomes 1.
            var maxIntensity = Math.Clamp(metadata.Resource.LightCapabilities?.MaxBrightnessValue ?? 255, 1, 255);
            var illuminationIntensity = new IlluminationIntensity((double) brightness / maxIntensity, brightness > 0)
            {
                MaxIlluminationIntensity = maxIntensity
            };
            
            // Aimo running on the firmware means per-LED control, reported as Individual mode. The
            // effect type is then reported as Static, because Aimo is represented by the mode, not
            // by the effect.
            LightConfigMode configuredLightMode =
                (currentLightEffect == LightEffectType.Aimo ? LightConfigMode.Individual : LightConfigMode.Static);

            var customLightSettings = new CustomLightSettings
            {
                EffectType = currentLightEffect == LightEffectType.Aimo ? LightEffectType.Static : currentLightEffect,
                EffectSpeed = (double) await fwComm.GetLightSpeed() / fwComm.MaxLightEffectSpeed,
                LedColors = await GetLedColors(leds, fwComm),
                AvailableEffects = metadata.Resource.LightCapabilities.FirmwareEffects
            };

            return new DeviceLightConfiguration(configuredLightMode, customLightSettings, illuminationIntensity);
        }

        // Setting DeviceLightConfiguration.custom.illuminationIntensity
        public async Task ChangeIlluminationIntensity(IFirmwareCommunication fwComm, IlluminationIntensity illuminationIntensityChange,
            BackgroundServiceMetadataDto metadata)
        {
            // Computed before the branch so both paths send the same firmware-scale value.
            int brightness = illuminationIntensityChange.GetIntensityValueOnFirmwareScale();

            // Headset
            if (metadata.DeviceFamily == DeviceFamily.Headset)
            {
                // If both the stored intensity value and the active flag already equal the
                // request, nothing is sent, which avoids a full batch re-send.
                var cachedConfig = await GetOrInitCachedConfig(metadata); ;
                if (cachedConfig.config.IlluminationIntensity.Value == illuminationIntensityChange.Value && cachedConfig.config.IlluminationIntensity.Active == illuminationIntensityChange.Active)
                {
                    return;
                }

                // The whole stored configuration is re-sent before the brightness is changed.
                await InitializeConfigurationDll(metadata.MainPid.PidStringToInt(), fwComm, metadata).ConfigureAwait(false);

                // In Individual mode the cached intensity is left as it is, but the brightness is
                // still sent to the firmware below.
                if (cachedConfig.config.ConfiguredLightMode != LightConfigMode.Individual)
                {
                    cachedConfig.config.IlluminationIntensity.Value =
                        Math.Clamp(illuminationIntensityChange.Value, 0, 1);

                    cachedConfig.config.IlluminationIntensity.Active = illuminationIntensityChange.Active;
                }

                await fwComm.SetLightBrightness(brightness).ConfigureAwait(false);
                return;
            }
            
            await fwComm.SetLightBrightness(brightness);
        }
        
        // Setting DeviceLightConfiguration.custom.effectSpeed
        public async Task ChangeSpeedConfiguration(IFirmwareCommunication fwComm, LightEffectSpeedConfigurationChange speedConfigurationChange,
            BackgroundServiceMetadataDto metadata)
        {
            // Maps a 0..1 speed onto 1..11 with truncation. For example, 0.55 gives 1 + (int)5.5 =
            // 6, and 1.0 gives 11.
            var speedAsInteger = 1 + (int)(speedConfigurationChange.Speed * 10);

            // Headset
            if (metadata.DeviceFamily == DeviceFamily.Headset)
            {
                await ChangeHeadsetEffectSpeed(fwComm, speedConfigurationChange, metadata, speedAsInteger) .ConfigureAwait(false);
                return;
            }

            await fwComm.SetLightSpeed(speedAsInteger);
        }

        // Setting DeviceLightConfiguration.configuredLightMode and DeviceLightConfiguration.custom.efffectType
        public async Task ChangeEffectConfiguration(IFirmwareCommunication fwComm, string devicePid,
            LightEffectConfigurationChange effectConfigurationChange, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata)
        {
            // Aimo is handled in software by the effect handler, so no firmware effect id is sent,
            // and Stop is not called on this path.
            if (effectConfigurationChange.LightEffect == LightEffectType.Aimo)
            {
                await StartAimoForDevice(devicePid, metadata);
                return;
            }


            var resource = metadata.Resource;
            // Any other effect first stops a running software effect for this PID, so that effect
            // does not overwrite the firmware effect set below.
            await _effectHandler.Stop(devicePid);

            // First time init in some condition of light effect change
            if (resource.DeviceFamily == DeviceFamily.Headset ||
                resource.DeviceFamily == DeviceFamily.Microphone)
            {
                // Headsets and microphones re-send the stored configuration, then set the effect
                // only if it differs.
                await InitializeConfigurationDll(resource.MainPid.PidStringToInt(), fwComm, resource)
                    .ConfigureAwait(false);

                await ChangeToLightEffectForHeadsetAndMic(fwComm, effectConfigurationChange, resource);
                return;
            }

            await fwComm.SetLightEffect((int)effectConfigurationChange.LightEffect);
        }

        public async Task ChangeColorConfiguration(IFirmwareCommunication fwComm, LightColorConfigurationChange colorConfigurationChange, BackgroundServiceMetadataDto metadata)
        {
            _logger.LogInformation($"Changing color configuration for " + metadata.MainPid);
            // Sorted by Number so that list position equals LED index. The check rejects gaps and
            // duplicates: {0,1,3} and {0,0,1} both differ from 0..n-1. An empty list passes,
            // because Range(0,0) is empty.
            List<LedColor> leds = colorConfigurationChange.Leds.ToList().OrderBy(x => x.Number).ToList();

            // Ensure that number of Leds provided are continuous
            if (!leds.Select(x => x.Number).SequenceEqual(Enumerable.Range(0, leds.Count())))
            {
                throw new ArgumentException("Number of Leds are not Continuous");
            }

            // Deferred sequence over the sorted list, so colors come out in LED index order.
            var colors = leds.Select(l => l.Color);

            var deviceLedColors = leds.ToDictionary(x => x.Number);

            // Headset
            if (metadata.DeviceFamily == DeviceFamily.Headset)
            {
                // After the stored config is re-sent, only the LED colors on the cached object are
                // replaced. The new colors are then written as R,G,B triples under direct control,
                // and alpha is not sent.
                await InitializeConfigurationDll(metadata.MainPid.PidStringToInt(), fwComm, metadata).ConfigureAwait(false);
                var (currentState, _) = await GetOrInitCachedConfig(metadata);
                currentState.CustomLightSettings.LedColors = deviceLedColors;

                var allColsList = new List<byte>();
                colors.ToList().ForEach(col =>
                {
                    allColsList.Add(col.R);
                    allColsList.Add(col.G);
                    allColsList.Add(col.B);
                });
                
                // The same 10 ms spacing around the direct-control toggles is used in the batch
                // path for headsets.
                await Task.Delay(10);
                await fwComm.SetLedDirectControl(true);
                await Task.Delay(10);
                bool batchSet = await fwComm.UpdateLed(allColsList.ToArray());
                await Task.Delay(10);
                await fwComm.SetLedDirectControl(false);
                await Task.Delay(10);
                return;
            }

            // Non-headset devices take four parallel channel arrays; index i of each array belongs
            // to LED i.
            byte[] reds = colors.Select(col => col.R).ToArray();
            byte[] greens = colors.Select(col => col.G).ToArray();
            byte[] blues = colors.Select(col => col.B).ToArray();
            byte[] alphas = colors.Select(col => col.A).ToArray();
            await fwComm.SetLedData(reds, greens, blues, alphas);
        }

        private async Task StartAimoForDevice(string devicePid, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata)
        {
            // A missing resource is logged and the request is dropped, with no exception.
            if (metadata is null || metadata.Resource is null)
            {
                _logger.LogError("No resource for " + devicePid + " could be found");
                return;
            }
            var device = LightingDevice.FromMetadataContainer(metadata);
            await _effectHandler.Start(new AimoEffect(), device);
        }

        // Setting DeviceLightConfiguration.custom.effectSpeed
        private async Task ChangeHeadsetEffectSpeed(IFirmwareCommunication fwComm,
            LightEffectSpeedConfigurationChange speedConfigurationChange, BackgroundServiceMetadataDto metadata, int speedAsInteger)
        {
            await InitializeConfigurationDll(metadata.MainPid.PidStringToInt(), fwComm, metadata);

            // Compares the normalized 0..1 speed with the stored one. The batch re-send above has
            // already run, whether or not the speed changed.
            var (currentState, _) = await GetOrInitCachedConfig(metadata).ConfigureAwait(false);
            if (currentState.CustomLightSettings.EffectSpeed == speedConfigurationChange.Speed)
            {
                return;
            }

            await fwComm.SetLightSpeed(speedAsInteger).ConfigureAwait(false);
        }

        // Setting DeviceLightConfiguration.configuredLightMode and DeviceLightConfiguration.custom.effectType
        private async Task ChangeToLightEffectForHeadsetAndMic(IFirmwareCommunication fwComm,
            LightEffectConfigurationChange effectConfigurationChange, BackgroundServiceMetadataDto resource)
        {
            var (currentConfig, _) = await GetOrInitCachedConfig(resource);

            // The effect is skipped only when it matches and the mode is not Individual. In
            // Individual mode the batch maps the firmware effect to Aimo, so the requested effect
            // must be set even if EffectType matches.
            if (currentConfig.CustomLightSettings.EffectType == effectConfigurationChange.LightEffect
                && currentConfig.ConfiguredLightMode != LightConfigMode.Individual)
            {
                return;
            }
            
            await fwComm.SetLightEffect((int)effectConfigurationChange.LightEffect);
        }

        // Set value for current DLL if info for PID is not found in DB or loading light configurator for first time during apply events
        private async Task RunFirstTimeDeviceInitialization(int pid, IFirmwareCommunication comm,
            BackgroundServiceMetadataDto deviceMetadata, DeviceLightConfiguration newDeviceConfig)
        {

            _logger.LogInformation("Running first-time configuration initialization for device '{0}'",
                deviceMetadata.MainPid);
            // Count 1 gives mutual exclusion per PID. GetOrAdd builds a semaphore on every call,
            // but only the first one stored is kept.
            var semaphore = _configurationCacheStorageSemaphore.GetOrAdd(pid, new SemaphoreSlim(1));

            await semaphore.WaitAsync();
            try
            {
                // Checked again under the lock: a caller that waited while another initialized the
                // same PID returns without pushing again.
                if (_lightConfigDllInitializations.TryGetValue(pid, out bool currentCacheValue) && currentCacheValue)
                {
                    return;
                }

                
                // Order matters: push to the device, then persist to the profile, then set the
                // flag. If any step throws, the flag stays unset and the next call retries.
                await BatchSetDeviceLightConfiguration(pid, comm, newDeviceConfig, deviceMetadata);

                var change = new DeviceProfileChange(deviceMetadata.MainPid, p =>
                {
                    p.LightConfiguration = newDeviceConfig;
                });
                await _channel.WriteAsync(change);

                _lightConfigDllInitializations.AddOrUpdate(pid, true, (_, __) => { return true; });
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so callers cannot tell whether
                // initialization succeeded.
                _logger.LogError(e, "Error occured during first-time device setup.");
            }
            finally
            {
                semaphore.Release();
            }
        }
        
        /// <summary>
        /// Upper bound in milliseconds for waiting on a PID's batch semaphore.
        /// </summary>
        private const int SemaphoreTimeoutMs = 10000;

        // Batch-set all attributes for current DLL
        private async Task BatchSetDeviceLightConfiguration(int pid, IFirmwareCommunication fwComm,
            DeviceLightConfiguration currentConfig, BackgroundServiceMetadataDto metadata)
        {
            _logger.LogInformation("BatchSet light info for " + pid.PidIntToString());

            var semaphore = _deviceBatchConfigureSemaphore.GetOrAdd(pid, new SemaphoreSlim(1));
            // The timeout throw sits before the try, so the finally block never releases a
            // semaphore that was not acquired.
            var didNotTimeout = await semaphore.WaitAsync(SemaphoreTimeoutMs).ConfigureAwait(false);
            if (!didNotTimeout)
            {
                throw new InvalidOperationException("Unable to acquire Semaphore for Applying batchset");
            }
            _logger.LogInformation("Entered critical section");
            try
            {
                // Individual mode is sent as the Aimo firmware effect; any other mode sends the
                // stored effect type.
                int lightEffect = currentConfig.ConfiguredLightMode == LightConfigMode.Individual ? (int)LightEffectType.Aimo : (int)currentConfig.CustomLightSettings.EffectType;

                await Task.Delay(10);
                // Headsets write their colors by direct control, ordered by key as R,G,B triples,
                // then continue into the batch sequence below.
                if (metadata.DeviceFamily == DeviceFamily.Headset)
                {
                    var allColsList = new List<byte>();
                    currentConfig.CustomLightSettings.LedColors.OrderBy(key => key.Key).Select(x => x.Value)
                        .ToList().ForEach(col =>
                        {
                            allColsList.Add(col.Color.R);
                            allColsList.Add(col.Color.G);
                            allColsList.Add(col.Color.B);
                        });

                    await fwComm.SetLedDirectControl(true);
                    await Task.Delay(10);
                    await fwComm.UpdateLed(allColsList.ToArray());
                    await Task.Delay(10);
                    await fwComm.SetLedDirectControl(false);
                    await Task.Delay(10);
                }

                // Microphones get only the effect. The finally block still calls
                // SetBatchEnable(false), even though batch mode was never enabled on this path.
                if (metadata.DeviceFamily == DeviceFamily.Microphone)
                {
                    await fwComm.SetLightEffect(lightEffect);
                    return;
                }

                // These arrays follow the dictionary's enumeration order, without the key sort
                // used for headsets above.
                byte[] reds = currentConfig.CustomLightSettings.LedColors.Select(col => col.Value.Color.R).ToArray();
                byte[] greens = currentConfig.CustomLightSettings.LedColors.Select(col => col.Value.Color.G).ToArray();
                byte[] blues = currentConfig.CustomLightSettings.LedColors.Select(col => col.Value.Color.B).ToArray();
                byte[] alphas = currentConfig.CustomLightSettings.LedColors.Select(col => col.Value.Color.A).ToArray();

                // Effect, speed, brightness and LED data are queued while batch mode is on and
                // take effect with Apply. A false result from Apply is turned into an exception.
                await fwComm.SetBatchEnable(true);

                await fwComm.SetLightEffect(lightEffect);

                await fwComm.SetLightSpeed(currentConfig.CustomLightSettings.GetEffectSpeedWithFirmwareScale());
                
                await fwComm.SetLightBrightness(currentConfig.IlluminationIntensity.GetIntensityValueOnFirmwareScale());
                
                await fwComm.SetLedData(reds, greens, blues, alphas);

                bool isSuccessfullyApplied = await fwComm.Apply();
                if (!isSuccessfullyApplied)
                {
                    throw new InvalidOperationException("Error applying led settings to " + pid.PidIntToString());
                }

                await fwComm.SetBatchEnable(false);
            }
            
            catch (InvalidOperationException e)
            {
                _logger.LogError(e, "Error while applying BatchSet operation");
                throw;
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Error during a batch apply operation on device with pid {pid}");
                throw;
            }
            finally
            {
                // The nested finally releases the semaphore even if disabling batch mode throws,
                // so the PID is not locked out.
                try
                {
                    await fwComm.SetBatchEnable(false);
                }
                finally
                {
                    semaphore.Release();
                    _logger.LogInformation("Exited critical section");
                }
            }
        }

        private async Task InitializeConfigurationDll(int pid, IFirmwareCommunication fwComm, BackgroundServiceMetadataDto metadata) 
        {
            _logger.LogInformation($"Initialize config DLL for {pid}");
            // Uses the stored or default config, but unlike first-time initialization it neither
            // persists it nor sets the initialized flag.
            var (currentConfig, _) = await GetOrInitCachedConfig(metadata);
            
            await BatchSetDeviceLightConfiguration(pid, fwComm, currentConfig, metadata);
        }

        // If headset metadata.lightConfiguration will equal to "Not found" in this case we need to take default values from json
        private async Task<(DeviceLightConfiguration config, bool dllInited)> GetOrInitCachedConfig(BackgroundServiceMetadataDto metadata)
        {
            _logger.LogInformation("GetOrInitCachedConfig for " + metadata.MainPid);
            DeviceLightConfiguration config = await GetDeviceLightConfiguration(metadata);
            // A stored config counts only if it was found, has a defined mode and has one color
            // per LED position in the metadata. For example, 8 positions against 6 stored colors
            // falls back to the default.
            if (config != DeviceLightConfiguration.NotFound &&
                config.ConfiguredLightMode != LightConfigMode.Undefined &&
                metadata.LightCapabilities.Aimo.LedPositions.Count == config.CustomLightSettings.LedColors.Count)
            {
                return (config, dllInited: true);
            }

            var synProDefaultConfig = DefaultConfigurationFactory.NewSynProDefaultLightConfiguration(metadata);

            return (synProDefaultConfig, dllInited: false);
        }

        private async Task<DeviceLightConfiguration> GetDeviceLightConfiguration(BackgroundServiceMetadataDto metadata)
        {
            _logger.LogInformation("Get Light information for " + metadata.MainPid);
            
            var profile = await _profileRepository.GetActiveDeviceProfile(metadata.MainPid);

            // A profile without lighting data maps to the NotFound sentinel, which
            // GetOrInitCachedConfig checks for.
            return profile.LightConfiguration ?? DeviceLightConfiguration.NotFound;
        }

        private async Task<Dictionary<int, LedColor>> GetLedColors(List<AimoLedDto> leds, IFirmwareCommunication fwComm)
        {
            // Requests max Id + 1 colors so that the highest id has a slot. Zip pairs LEDs by
            // sorted position, not by id: ids {0,2,5} request 6 colors and receive colors 0, 1 and
            // 2. An empty list makes Max throw, and a null result gives an empty dictionary.
            var orderedLeds = leds.OrderBy(x => x.Id);

            List<Color> ledColors =
                await fwComm.GetLedData(orderedLeds.Select(l => l.Id).Max() + 1);
            
            var ledConfiguration = orderedLeds
                .Zip(ledColors ?? new List<Color>(), (led, color) => new { Key = led.Id, Value = new LedColor(led.Id,  color) })
                .ToDictionary(x => x.Key, x => x.Value);
            
            return ledConfiguration;
        }
    }
}
