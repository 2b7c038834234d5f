/*
 * Wraps a real lighting configurator so that each lighting change sent to a device is also saved
 * to the device's stored profile. Reads pass straight through. Each change method first awaits the
 * wrapped configurator, then writes a DeviceProfileChange to a command channel. That change holds
 * the device's main pid and a delegate that edits the profile, and the code that reads the channel
 * applies it. Because the channel write comes after the awaited device call, a device call that
 * throws leaves no profile change queued.
 */
using Altevex.BackgroundProcess.LightConfiguration.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Models;
using Altevex.BackgroundProcess.Metadata;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.SharedCore.Messaging.Channels;
using System.Linq;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.LightConfiguration.Services
{
    /// <summary>
    /// Implements ILightingConfigurator as well as the handler interface, so it can be injected
    /// wherever the plain configurator is expected while still recording changes.
    /// </summary>
    public class LightingConfigurationChangeHandler :  ILightingConfigurationChangeHandler, ILightingConfigurator
    {
        /// <summary>
        /// Does the actual device work; every method here delegates to it before touching the
        /// profile.
        /// </summary>
        private readonly ILightingConfigurator _realConfigurator;
        /// <summary>
        /// Profile edits are queued here rather than applied directly, so the timing of when they
        /// land depends on the channel's reader.
        /// </summary>
        private readonly ICommandChannelWriter<DeviceProfileChange> _channel;

        public LightingConfigurationChangeHandler(ILightingConfigurator realConfigurator, ICommandChannelWriter<DeviceProfileChange> channel)
        {
            _realConfigurator = realConfigurator;
            _channel = channel;
        }
        

        /// <summary>
        /// Gets light configuration for device.
        /// </summary>
        /// <param name="fwComm"></param>
        /// <param name="metadata"></param>
        /// <returns></returns>
        public async Task<DeviceLightConfiguration> GetConfiguration(IFirmwareCommunication fwComm, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata)
        {
            // Read-only, so no profile change is queued.
            var result = await _realConfigurator.GetConfiguration(fwComm, metadata);

            return result;

        }



        /// <summary>
        /// Changes light configuration color values
        /// </summary>
        /// <param name="fwComm"></param>
        /// <param name="colorConfigurationChange"></param>
        /// <param name="metadata"></param>
        /// <returns></returns>
        public async Task ChangeColorConfiguration(IFirmwareCommunication fwComm, LightColorConfigurationChange colorConfigurationChange, BackgroundServiceMetadataDto metadata)
        {
            // Awaited before anything is queued, so an exception here skips the profile write.
            await _realConfigurator.ChangeColorConfiguration(fwComm, colorConfigurationChange, metadata);

            //save to profile
            var colorSetting = colorConfigurationChange.Leds
                .ToList()
                .OrderBy(x => x.Number)
                .ToDictionary(x => x.Number);
            
            // This overload receives the metadata DTO directly, so MainPid is read from it, while
            // ChangeEffectConfiguration reads it through metadata.Resource.
            var change = new DeviceProfileChange(metadata.MainPid,(p => 
                p.LightConfiguration.CustomLightSettings.LedColors = colorSetting));

            await _channel.WriteAsync(change);

        }


        /// <summary>
        /// The devicePid parameter is only forwarded to the wrapped configurator; the profile
        /// change is keyed by the metadata's main pid.
        /// </summary>
        public async Task ChangeEffectConfiguration(IFirmwareCommunication fwComm, string devicePid, LightEffectConfigurationChange effectConfigurationChange, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata)
        {
            await _realConfigurator.ChangeEffectConfiguration(fwComm, devicePid, effectConfigurationChange, metadata);

            //save to profile
            DeviceProfileChange change;

            if (effectConfigurationChange.LightEffect == LightEffectType.UserOverride)
            {
                // Adding this since the client tries to override the current effect with a brightness change. but this isn't recoverable like a regular brightness change is.
                // This allows it to keep working as it expects when losing focus, while still not being in a weird state when refocused.
                change = new DeviceProfileChange(metadata.Resource.MainPid, (p => 
                    p.LightConfiguration.SetLightMode(LightConfigMode.Unknown)));
            }
            else
            {
                // Mode and effect type are set in one delegate so the profile receives both
                // together, for example a Normal mode along with the new effect.
                change = new DeviceProfileChange(metadata.Resource.MainPid, (p => 
                    {
                        p.LightConfiguration.SetLightMode(LightConfigMode.Normal);
                        // The lambda captures the change object itself, so LightEffect is read
                        // when the delegate runs, not when it is created.
                        p.LightConfiguration.CustomLightSettings.EffectType = effectConfigurationChange.LightEffect;
                    }));
            }
                
            

            await _channel.WriteAsync(change);
            
        }

        /// <summary>
        /// Both Active and Value are copied into the profile, so turning the intensity off still
        /// records the last value that was sent.
        /// </summary>
        public async Task ChangeIlluminationIntensity(IFirmwareCommunication fwComm, IlluminationIntensity illuminationIntensityChange, BackgroundServiceMetadataDto metadata)
        {
            await _realConfigurator.ChangeIlluminationIntensity(fwComm, illuminationIntensityChange, metadata);

            //save to profile
            var change = new DeviceProfileChange(metadata.MainPid, (p =>
                {
                    p.LightConfiguration.IlluminationIntensity.Active = illuminationIntensityChange.Active;
                    p.LightConfiguration.IlluminationIntensity.Value = illuminationIntensityChange.Value;
                }));

            await _channel.WriteAsync(change);

        }

        public async Task ChangeSpeedConfiguration(IFirmwareCommunication fwComm, LightEffectSpeedConfigurationChange speedConfigurationChange, BackgroundServiceMetadataDto metadata)
        {
            await _realConfigurator.ChangeSpeedConfiguration(fwComm, speedConfigurationChange, metadata);

            // Only the speed is saved; the light mode and effect type in the profile are left as
            // they were.
            var change = new DeviceProfileChange(metadata.MainPid, (p => 
                p.LightConfiguration.CustomLightSettings.EffectSpeed = speedConfigurationChange.Speed));

            await _channel.WriteAsync(change);

        }
    }
}
