/*
 * Sets colours, effect, speed and intensity on the keyboard through the lighting configurator,
 * then reads the whole lighting configuration back through it. AIMO is switched on as an effect
 * and off through the AIMO call, which returns the lights to custom mode with the effect off. A
 * colour change that names fewer LEDs than the device has must raise ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceConfig.Lighting;
using Altevex.AltevexApplication.DeviceConfig.Lighting.AimoLighting;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.SharedCore.IPC.Contracts;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Xunit.Abstractions;

namespace Altevex.Tests.UiJobs
{
    /// <summary>
    /// The lighting tab and stage: the lighting configurator reads and changes the lights through
    /// the background process's light configuration API, so they are read back through it.
    /// </summary>
    [Collection(UiJobsCollection.Name)]
    public class UiLightingTests
    {
        private readonly UiJobsFixture _fixture;

        public UiLightingTests(UiJobsFixture fixture, ITestOutputHelper output)
        {
            _fixture = fixture;
            fixture.Output = output;
        }

        [Fact]
        public async Task Colour_effect_speed_intensity_and_AIMO_set_from_the_UI_are_read_back()
        {
            var keyboard = await _fixture.DeviceId(UiJobsFixture.KeyboardPid);
            var lighting = _fixture.Services.GetRequiredService<ILightingConfigurator>();
            // The LED count read here sizes the colour change, which must cover every LED.
            var leds = (await lighting.GetConfiguration(keyboard)).ConfigurationMetadata.Leds.Count;
            Assert.Equal(24, leds);

            Assert.True(await lighting.ChangeLightColorConfiguration(keyboard,
                new LightColorConfigurationChange(Enumerable.Range(0, leds).Select(led => new LedColor(led, Color.FromArgb(led * 10, 0, 255 - led * 10))))));
            Assert.True(await lighting.ChangeLightEffectConfiguration(keyboard, new LightEffectConfigurationChange(LightEffectType.Heartbeat)));
            // Speed is a fraction; 6/11 is compared to three decimal places after the read.
            Assert.True(await lighting.ChangeEffectSpeedConfiguration(keyboard, new LightEffectSpeedConfigurationChange(6 / 11d)));
            Assert.True(await lighting.ChangeLightIntensityConfiguration(keyboard, new IlluminationIntensity(128, true)));

            var configuration = (await lighting.GetConfiguration(keyboard)).Configuration;
            // Setting colours and a non-AIMO effect leaves the device in custom light mode.
            Assert.Equal(LightConfigMode.CustomLight, configuration.ConfiguredLightMode);
            Assert.Equal(Color.FromArgb(50, 0, 205).ToArgb(), configuration.CustomLightSettings.LedColors[5].Color.ToArgb());
            Assert.Equal(LightEffectType.Heartbeat, configuration.CustomLightSettings.EffectType);
            Assert.Equal(6 / 11d, configuration.CustomLightSettings.EffectSpeed, 3);
            Assert.Equal(128, configuration.IlluminationIntensity.Value);

            // AIMO on as the lighting tab chooses it, off as the AIMO switch sends it.
            Assert.True(await lighting.ChangeLightEffectConfiguration(keyboard, new LightEffectConfigurationChange(LightEffectType.Aimo)));
            // Choosing the AIMO effect switches the whole mode to Aimo, not just the effect type.
            Assert.Equal(LightConfigMode.Aimo, (await lighting.GetConfiguration(keyboard)).Configuration.ConfiguredLightMode);
            // Its result is not checked; the read that follows judges it.
            await lighting.ChangeAimoConfiguration(new List<Guid> { keyboard }, new AimoConfiguration { Action = EffectAction.Off });
            configuration = (await lighting.GetConfiguration(keyboard)).Configuration;
            Assert.Equal(LightConfigMode.CustomLight, configuration.ConfiguredLightMode);
            Assert.Equal(LightEffectType.Off, configuration.CustomLightSettings.EffectType);

            // A colour change must name every LED of the device.
            await Assert.ThrowsAsync<ArgumentException>(() => lighting.ChangeLightColorConfiguration(keyboard,
                new LightColorConfigurationChange(new[] { new LedColor(0, Color.Red) })));
        }
    }
}
