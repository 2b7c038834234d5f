/*
 * Wraps an ILightingConfigurator so lighting calls for mocked devices are kept away from the real
 * configurator. The constructor loads the mocked set from DeviceMockFactory every time, whatever
 * the developer-mode option says. Changes to mocked devices return false, except a light effect
 * change, which MockedDeviceConfigurator applies to the in-memory configuration. GetConfiguration
 * returns null for mocked devices, while GetCurrentLedColors reads from either source and scales
 * each LED's alpha by the illumination intensity.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceConfig.Lighting;
using Altevex.AltevexApplication.DeviceConfig.Lighting.AimoLighting;
using Altevex.AltevexApplication.DeviceConfig.Lighting.Models;
using Altevex.AltevexApplication.DeviceConfig.Models;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.WPF.WpfApplication.Mocks.Factories;

namespace Altevex.WPF.WpfApplication.Mocks
{
    public class LightingConfiguratorDecorator : ILightingConfigurator
    {
        private readonly ILightingConfigurator _lightingConfigurator;
        private readonly IEnumerable<DeviceConfiguration> _mockedDevices;

        public LightingConfiguratorDecorator(ILightingConfigurator lightingConfigurator)
        {
            _lightingConfigurator = lightingConfigurator;
            _mockedDevices = DeviceMockFactory.GetDeviceConfigurations().ToList();
        }

        public async Task ChangeAimoConfiguration(List<Guid> deviceIds, AimoConfiguration change)
        {
            // Mocked ids are dropped from the batch. Example: a real id A and a mocked id B
            // forward only [A]; a list holding only B returns without calling the wrapped
            // configurator.
            var configuratorDevices = deviceIds.Where(id => !IsMockedDevice(id)).ToList();
            if (configuratorDevices.Count() == 0) return;
            await _lightingConfigurator.ChangeAimoConfiguration(configuratorDevices.ToList(), change);
        }

        public async Task<bool> ChangeEffectSpeedConfiguration(Guid deviceId, LightEffectSpeedConfigurationChange change)
        {
            if (IsMockedDevice(deviceId)) return false;
            return await _lightingConfigurator.ChangeEffectSpeedConfiguration(deviceId, change);
        }

        public async Task<bool> ChangeLightColorConfiguration(Guid deviceId, LightColorConfigurationChange change)
        {
            if (IsMockedDevice(deviceId)) return false;
            return await _lightingConfigurator.ChangeLightColorConfiguration(deviceId, change);
        }

        public async Task<bool> ChangeLightEffectConfiguration(Guid deviceId, LightEffectConfigurationChange change)
        {
            // Single throws if the id appears more than once in the mocked set.
            if (IsMockedDevice(deviceId))
                return MockedDeviceConfigurator.ConfigureMockedDeviceLightEffect(_mockedDevices.Single(x => x.DeviceId == deviceId), change);
            return await _lightingConfigurator.ChangeLightEffectConfiguration(deviceId, change);
        }

        public async Task<bool> ChangeLightIntensityConfiguration(Guid deviceId, IlluminationIntensity intensity)
        {
            if (IsMockedDevice(deviceId)) return false;
            return await _lightingConfigurator.ChangeLightIntensityConfiguration(deviceId, intensity);
        }

        public async Task<DeviceLightInformation> GetConfiguration(Guid deviceId)
        {
            if (IsMockedDevice(deviceId)) return null;
            return await _lightingConfigurator.GetConfiguration(deviceId);
        }

        public async Task<Dictionary<int, LedColor>> GetCurrentLedColors(Guid deviceId)
        {
            IlluminationIntensity intensity;
            Dictionary<int, LedColor> leds;
            if (!IsMockedDevice(deviceId))
            {
                var realDeviceLight = await _lightingConfigurator.GetConfiguration(deviceId);
                // A real device whose lighting is not configurable yields no LEDs and an inactive
                // zero intensity; a configurable one must have non-null CustomLightSettings.
                leds = realDeviceLight.ConfigurationMetadata.Configurable ?
                    realDeviceLight.Configuration.CustomLightSettings.LedColors :
                    new Dictionary<int, LedColor>();
                intensity = realDeviceLight.ConfigurationMetadata.Configurable ?
                    realDeviceLight.Configuration.IlluminationIntensity :
                    new IlluminationIntensity(0d, false);
            }
            else
            {
                var mockedDeviceConfiguration = _mockedDevices.Single(x => x.DeviceId == deviceId);
                intensity = mockedDeviceConfiguration.DeviceProfile.LightSettings.Configuration.IlluminationIntensity;
                // Mocked devices must carry light settings with custom LED colours; without them
                // this line throws NullReferenceException.
                leds = mockedDeviceConfiguration.DeviceProfile.LightSettings.Configuration.CustomLightSettings.LedColors;
            }

            // A new dictionary of new LedColor values is built, so the stored colours are left as
            // they are. Keys and RGB are copied, and only the alpha changes.
            leds = leds.ToDictionary(
                colors => colors.Key,
                colors => new LedColor(colors.Key, Color.FromArgb(GetAlphaFromIntensity(colors.Value, intensity), colors.Value.Color.R, colors.Value.Color.G, colors.Value.Color.B)));
            return leds;
        }

        /// <summary>
        /// Scales the LED's own alpha by the intensity and truncates. Example: Value 0.5 and alpha
        /// 255 give 127.5, cast to 127; Value 1.5 gives 382, clamped to 255; an inactive intensity
        /// gives 0 whatever its value.
        /// </summary>
        private static int GetAlphaFromIntensity(LedColor ledColor, IlluminationIntensity intensity)
        {
            if (!intensity.Active) return 0;
            return Math.Clamp((int) (intensity.Value * ledColor.Color.A), 0, 255);
        }

        private bool IsMockedDevice(Guid deviceId)
        {
            // Linear scan of the mocked set built in the constructor.
            return _mockedDevices.Any(x => x.DeviceId == deviceId);
        }
    }
}
