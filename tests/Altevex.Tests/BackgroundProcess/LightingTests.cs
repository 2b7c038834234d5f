/*
 * Checks the lighting path in two ways. Classes in the shared host collection post light changes
 * over HTTP as the app does, then read the keyboard's LEDs, effect, speed and brightness from
 * StandInDeviceLibrary, and the settings back from the API and the active profile. The other
 * classes build effects or a LightingConfigurator directly, with CallRecorder objects for the
 * firmware and profiles, whose recorded calls show what reached the firmware. Both rely on the
 * same scales: speed 0.3 becomes firmware step 4 and reads back as 4 / 11, and intensity 0.5
 * becomes brightness 128 of 255.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Altevex.BackgroundProcess.DeviceProfiles.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Models;
using Altevex.BackgroundProcess.IlluminationEffects;
using Altevex.BackgroundProcess.LightConfiguration.Services;
using Altevex.BackgroundProcess.Metadata;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.SharedCore.Entities.Serialization;
using Altevex.SharedCore.IPC.Contracts;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Altevex.Tests.BackgroundProcess
{
    [Collection(BackgroundProcessCollection.Name)]
    public class LightingTests : IDisposable
    {
        /// <summary>
        /// The keyboard's PID as an int, for the device library and Report, and the LED count the
        /// tests read back; the HTTP routes use the same PID as the string 3a56.
        /// </summary>
        private const int Keyboard = 0x3a56;
        private const int KeyboardLeds = 24;

        private readonly HttpClient _http;
        private readonly StandInDeviceLibrary _device;

        public LightingTests(BackgroundProcessHost host)
        {
            _http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{host.Port}/") };
            // The device library is reached through the shared host, so it holds the same keyboard
            // state that the host's requests change.
            _device = new StandInDeviceLibrary(host);
        }

        public void Dispose() => _http.Dispose();

        [Fact]
        public async Task Colours_effect_speed_and_intensity_posted_for_the_keyboard_reach_it_on_its_scales_are_read_back_and_kept_in_its_profile()
        {
            var first = Color.FromArgb(255, 200, 10, 10);
            var second = Color.FromArgb(255, 10, 20, 200);
            var rest = Color.FromArgb(255, 0, 90, 0);
            // LEDs 0 and 1 get colours of their own and the other 22 share one, so checking the
            // first three LEDs catches a swap of LEDs 0 and 1 as well as a colour lost on the
            // rest.
            var leds = Enumerable.Range(0, KeyboardLeds).Select(n => new LedColor(n, n == 0 ? first : n == 1 ? second : rest)).ToList();
            // Colours, effect, speed and intensity travel in one contract, so the test covers all
            // four arriving in a single post.
            var contract = new LightConfigurationContract("3a56", CommandType.ChangeLightConfiguration, new LightColorConfigurationChange(leds))
            {
                EffectConfigurationChange = new LightEffectConfigurationChange(LightEffectType.Breathing),
                SpeedConfigurationChange = new LightEffectSpeedConfigurationChange(0.3),
                IlluminationIntensityChange = new IlluminationIntensity(0.5, true),
            };

            await LightConfig.Post(_http, contract);
            // The slot is read after the post, because effect, speed and brightness are read per
            // slot from the device.
            var slot = _device.CurrentProfile(Keyboard);
            var onDevice = _device.Leds(Keyboard, KeyboardLeds);
            var read = JsonConvert.DeserializeObject<DeviceLightConfiguration>(await _http.GetStringAsync("api/device/3a56/lightconfig"));
            // The kept profile may lag behind the response, so it is polled until both speed 0.3
            // and intensity 0.5 show in it.
            var kept = await Poll.Eventually(
                async () => JObject.Parse(await _http.GetStringAsync("api/device/3a56/profile/active"))["lightConfiguration"],
                light => light.HasValues && (double)light["customLightSettings"]["effectSpeed"] == 0.3 && (double)light["illuminationIntensity"]["value"] == 0.5);

            Assert.Equal(new[] { first, second, rest }.Select(c => c.ToArgb()), onDevice.Take(3).Select(c => c.ToArgb()));
            // Speed 0.3 is step 1 + 3 of the firmware's 1..11, intensity 0.5 is 128 of 255.
            Assert.Equal(((int)LightEffectType.Breathing, 4, 128), (_device.LightEffect(Keyboard, slot), _device.LightSpeed(Keyboard, slot), _device.LightBrightness(Keyboard, slot)));
            Assert.Equal((first.ToArgb(), second.ToArgb()), (read.CustomLightSettings.LedColors[0].Color.ToArgb(), read.CustomLightSettings.LedColors[1].Color.ToArgb()));
            // The API reads values back on the firmware scales: speed step 4 gives 4 / 11, about
            // 0.364 and not the 0.3 posted, and brightness 128 gives 128 / 255, about 0.502.
            Assert.Equal((LightEffectType.Breathing, 4 / 11d, 128 / 255d), (read.CustomLightSettings.EffectType, read.CustomLightSettings.EffectSpeed, read.IlluminationIntensity.Value));
            // The profile stores LED colours keyed by their index as a string, here "1" for the
            // second LED.
            Assert.Equal(second.ToArgb(), kept["customLightSettings"]["ledColors"]["1"]["color"].ToObject<Color>().ToArgb());
            Assert.Equal(LightEffectType.Breathing, kept["customLightSettings"]["effectType"].ToObject<LightEffectType>());
        }
    }

    [Collection(BackgroundProcessCollection.Name)]
    public class AimoTests : IDisposable
    {
        private const int Keyboard = 0x3a56;
        private const int KeyboardLeds = 24;

        private readonly BackgroundProcessHost _host;
        private readonly HttpClient _http;
        private readonly StandInDeviceLibrary _device;

        public AimoTests(BackgroundProcessHost host)
        {
            _host = host;
            _http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{host.Port}/") };
            _device = new StandInDeviceLibrary(host);
        }

        public void Dispose() => _http.Dispose();

        [Fact]
        public async Task Choosing_aimo_sends_changing_led_colours_to_the_keyboard_until_another_effect_is_chosen()
        {
            try
            {
                // The effect is read from the keyboard's current slot straight after the post.
                await LightConfig.PostEffect(_http, LightEffectType.Aimo);
                var effectWhileRunning = _device.LightEffect(Keyboard, _device.CurrentProfile(Keyboard));
                // Waits for a frame with any LED that is not black, so a frame from before
                // rendering begins is not taken as the first.
                var firstFrame = await Poll.Eventually(() => Task.FromResult(Leds()), leds => leds.Any(c => c != Color.Black.ToArgb()));
                // Each try waits 100 ms before sampling; the later frame must differ from the
                // first, which shows the colours change over time.
                var laterFrame = await Poll.Eventually(async () => { await Task.Delay(100); return Leds(); }, leds => !leds.SequenceEqual(firstFrame));

                // Choosing Breathing has to stop the software rendering: two samples taken 300 ms
                // apart must then be equal.
                await LightConfig.PostEffect(_http, LightEffectType.Breathing);
                var afterStop = Leds();
                await Task.Delay(300);
                var laterAfterStop = Leds();

                Assert.Equal((int)LightEffectType.Aimo, effectWhileRunning);
                Assert.NotEqual(firstFrame, laterFrame);
                Assert.Equal(afterStop, laterAfterStop);
            }
            finally
            {
                // Static is posted even after a failure, so later tests in the shared host do not
                // run with AIMO rendering.
                await LightConfig.PostEffect(_http, LightEffectType.Static);
            }
        }

        [Fact]
        public async Task A_profile_switch_the_keyboard_reports_stops_aimo_for_a_profile_without_it_and_starts_it_for_the_profile_with_it()
        {
            var aimoSlot = _device.CurrentProfile(Keyboard);
            // The slot after the AIMO one, wrapping round: with 3 slots and AIMO on slot 2, this
            // gives slot 0.
            var otherSlot = (aimoSlot + 1) % _device.ProfileCount(Keyboard);
            var otherSlotColour = Color.FromArgb(255, 1, 2, 3);
            // The other slot holds a firmware effect and LED colours of its own.
            _device.SetLightEffect(Keyboard, otherSlot, (int)LightEffectType.Breathing);
            _device.SetLeds(Keyboard, otherSlot, otherSlotColour, KeyboardLeds);
            try
            {
                await LightConfig.PostEffect(_http, LightEffectType.Aimo);
                var runningBefore = await Poll.Eventually(Changing, changing => changing);

                // The keyboard reports a switch to the other slot (03 xx 20 slot).
                _host.Report(Keyboard, 0x03, 0, 0x20, (byte)otherSlot, 0, 0, 0, 0);
                // Waits until every LED shows the other slot's colour, which shows AIMO frames no
                // longer overwrite the LEDs.
                var slotColours = await Poll.Eventually(() => Task.FromResult(Leds()), leds => leds.All(c => c == otherSlotColour.ToArgb()));
                // Sampled once, without polling: the slot's colours are already in place, so any
                // change now could only come from rendering that is still running.
                var runningOnOtherSlot = await Changing();

                _host.Report(Keyboard, 0x03, 0, 0x20, (byte)aimoSlot, 0, 0, 0, 0);
                // Switching back to the AIMO slot must start rendering again without a new post.
                var runningAgain = await Poll.Eventually(Changing, changing => changing);

                Assert.True(runningBefore);
                Assert.All(slotColours, c => Assert.Equal(otherSlotColour.ToArgb(), c));
                Assert.False(runningOnOtherSlot);
                Assert.True(runningAgain);
            }
            finally
            {
                // The AIMO slot is restored only if a failure left the keyboard elsewhere, and the
                // test waits for the device to report that slot before the effect is reset.
                if (_device.CurrentProfile(Keyboard) != aimoSlot)
                {
                    _host.Report(Keyboard, 0x03, 0, 0x20, (byte)aimoSlot, 0, 0, 0, 0);
                    await Poll.Eventually(() => Task.FromResult(_device.CurrentProfile(Keyboard)), slot => slot == aimoSlot);
                }
                await LightConfig.PostEffect(_http, LightEffectType.Static);
            }
        }

        /// <summary>
        /// Colours are compared as ARGB ints because Color equality also compares the known-colour
        /// name, so Color.Black does not equal a FromArgb colour with the same value.
        /// </summary>
        private int[] Leds() => _device.Leds(Keyboard, KeyboardLeds).Select(c => c.ToArgb()).ToArray();

        /// <summary>Whether the keyboard's LED colours differ from one moment to the next.</summary>
        private async Task<bool> Changing()
        {
            // Two samples taken 150 ms apart; if a frame lasted longer than that, equal samples
            // would read as not changing.
            var before = Leds();
            await Task.Delay(150);
            return !before.SequenceEqual(Leds());
        }
    }

    /// <summary>
    /// The AIMO effect's picture as its renderer reads it frame by frame (AimoEffect with the
    /// LightContainer and lights it drives).
    /// </summary>
    public class AimoEffectFrameTests
    {
        [Fact]
        public async Task Aimo_lights_move_so_the_frame_changes_before_the_colours_first_rotate()
        {
            var effect = new AimoEffect();
            var frames = new List<Color[]>();
            // Four frames, fewer than the effect's colour rotation, which comes after the sixth.
            for (var i = 0; i < 4; i++)
            {
                // Each Update draws one frame, and ToArray keeps it as a new array; the FrameTime
                // wait between frames lets the lights move as they would under the renderer.
                effect.Update();
                frames.Add(effect.ColorFrame.Cast<Color>().ToArray());
                await Task.Delay(effect.FrameTime);
            }

            // The test passes if any of frames two to four differs from the first, so frames that
            // match the first do not fail it on their own.
            Assert.Contains(frames.Skip(1), frame => !frame.SequenceEqual(frames[0]));
        }
    }

    /// <summary>The software blinking effect's picture, frame by frame.</summary>
    public class BlinkingEffectFrameTests
    {
        [Fact]
        public async Task Blinking_lights_its_colours_in_order_however_many_frames_the_dark_phase_lasts()
        {
            var effect = new Blinking();
            // With three colours, the second lit phase can tell Lime apart from Red repeating or a
            // skip to Blue.
            effect.ChangeAllColors(new[] { Color.Red, Color.Lime, Color.Blue });
            // Each phase lasts 0.1 s: the frames drawn at once are dark, the next phase is lit.
            effect.ChangeSpeed(0.05);
            // Draws darkFrames frames at once, waits 150 ms, longer than one 0.1 s phase, then
            // draws one more frame and returns its top-left LED.
            async Task<Color> NextPhase(int darkFrames)
            {
                for (var i = 0; i < darkFrames; i++) effect.Update();
                await Task.Delay(150);
                effect.Update();
                return effect.ColorFrame[0, 0];
            }

            // Four quick frames and then a later one give Red; no quick frames give the dark
            // phase; three quick frames then give Lime, the next colour, even though the
            // quick-frame count differs from the first call.
            var first = await NextPhase(4);
            var dark = await NextPhase(0);
            var second = await NextPhase(3);

            Assert.Equal((Color.Red, Color.Black, Color.Lime), (first, dark, second));
        }
    }

    /// <summary>
    /// The firmware scales of speed and brightness: what GET lightconfig reads from the firmware,
    /// sent back as the client sends it, reaches the firmware unchanged (LightingConfigurator with
    /// the 010 light settings it builds).
    /// </summary>
    public class LightScaleTests
    {
        /// <summary>FirmwareCommunication.MaxLightEffectSpeed, the highest firmware speed step.</summary>
        private const int MaxLightEffectSpeed = 11;

        [Fact]
        public async Task Every_firmware_speed_step_read_back_and_sent_again_is_the_same_step()
        {
            for (var step = 1; step <= MaxLightEffectSpeed; step++)
            {
                // Each step gets a new configurator and recorder at full brightness 255, so
                // CallsTo sees only the calls of this round.
                var (configurator, firmware, metadata) = Configurator(brightness: 255, speed: step, maxBrightness: 255);

                var read = await configurator.GetConfiguration(firmware.Object, metadata);
                // The speed passes through JSON as the app sends it, so rounding in serialisation
                // is part of the check: step 4 reads as 4 / 11 and must come back as step 4.
                var sentBack = JsonConvert.DeserializeObject<LightEffectSpeedConfigurationChange>(
                    JsonConvert.SerializeObject(new LightEffectSpeedConfigurationChange(read.CustomLightSettings.EffectSpeed)));
                await configurator.ChangeSpeedConfiguration(firmware.Object, sentBack, metadata.Resource);

                // CallsTo joins a call's arguments with spaces, so a single call with argument 4
                // shows as "4"; exactly one call is expected.
                Assert.Equal(new[] { step.ToString() }, firmware.Recorder.CallsTo("SetLightSpeed"));
                // The batch set of a stored configuration uses the same scale.
                Assert.Equal(step, read.CustomLightSettings.GetEffectSpeedWithFirmwareScale());
            }
        }

        [Fact]
        public async Task Every_firmware_brightness_read_back_and_sent_again_is_the_same_brightness_on_the_device_maximum()
        {
            // A maximum of 100 instead of 255, so the conversion is checked on a device maximum
            // other than the keyboard's.
            const int maxBrightness = 100;
            for (var brightness = 0; brightness <= maxBrightness; brightness++)
            {
                var (configurator, firmware, metadata) = Configurator(brightness, speed: 1, maxBrightness);

                var read = await configurator.GetConfiguration(firmware.Object, metadata);
                // The intensity read back goes through JSON before it is sent again, as the speed
                // does in the test above.
                var sentBack = JsonConvert.DeserializeObject<IlluminationIntensity>(JsonConvert.SerializeObject(read.IlluminationIntensity));
                await configurator.ChangeIlluminationIntensity(firmware.Object, sentBack, metadata.Resource);

                Assert.Equal(new[] { brightness.ToString() }, firmware.Recorder.CallsTo("SetLightBrightness"));
            }
        }

        private static (LightingConfigurator, (IFirmwareCommunication Object, CallRecorder<IFirmwareCommunication> Recorder), GenericResourceResultContainer<BackgroundServiceMetadataDto>) Configurator(int brightness, int speed, int maxBrightness)
        {
            // Only the light capabilities are filled in: the caller's maximum brightness, no
            // firmware effects and a single AIMO LED.
            var metadata = new GenericResourceResultContainer<BackgroundServiceMetadataDto>(new BackgroundServiceMetadataDto
            {
                PID = "3a56",
                MainPid = "3a56",
                DeviceFamily = DeviceFamily.Keyboard,
                LightCapabilities = new LightCapabilitiesDto
                {
                    LightCanBeConfigured = true,
                    MaxBrightnessValue = maxBrightness,
                    FirmwareEffects = new List<LightEffectType>(),
                    Aimo = new AimoCapabilitiesDto { LedPositions = new List<AimoLedDto> { new AimoLedDto { Id = 0 } } },
                },
            }, "", "");
            // A property reaches DispatchProxy as its getter method, hence
            // get_MaxLightEffectSpeed. The Get methods return Static, the given brightness and
            // speed, and one white LED, and every other method returns a completed true.
            var firmware = CallRecorder<IFirmwareCommunication>.Create((method, args) => method.Name switch
            {
                "get_MaxLightEffectSpeed" => MaxLightEffectSpeed,
                nameof(IFirmwareCommunication.GetLightEffect) => Task.FromResult((int)LightEffectType.Static),
                nameof(IFirmwareCommunication.GetLightBrightness) => Task.FromResult(brightness),
                nameof(IFirmwareCommunication.GetLightSpeed) => Task.FromResult(speed),
                nameof(IFirmwareCommunication.GetLedData) => Task.FromResult(new List<Color> { Color.White }),
                _ => Task.FromResult(true),
            });
            return (new LightingConfigurator(NullLogger<LightingConfigurator>.Instance, null, null, null), firmware, metadata);
        }
    }

    /// <summary>
    /// A headset's light changes, each applied as one batch set of the configuration kept in its
    /// profile under a lock per PID (LightingConfigurator).
    /// </summary>
    public class LightBatchSetTests
    {
        [Fact]
        public async Task A_batch_set_failing_while_the_headset_is_gone_does_not_keep_its_later_batch_sets_out()
        {
            var metadata = new BackgroundServiceMetadataDto
            {
                PID = "7e51",
                MainPid = "7e51",
                DeviceFamily = DeviceFamily.Headset,
                LightCapabilities = new LightCapabilitiesDto
                {
                    LightCanBeConfigured = true,
                    FirmwareEffects = new List<LightEffectType>(),
                    Aimo = new AimoCapabilitiesDto { LedPositions = new List<AimoLedDto> { new AimoLedDto { Id = 0 }, new AimoLedDto { Id = 1 } } },
                },
            };
            // The firmware lambda captures this variable, so setting it to false turns every later
            // firmware call into a success with the same recorder.
            var gone = true;
            // While the headset is gone every firmware call fails, leaving batch mode included.
            var firmware = CallRecorder<IFirmwareCommunication>.Create((method, args) =>
                gone ? Task.FromException<bool>(new IOException("Device not found")) : Task.FromResult(true));
            // Every profile repository call returns a new DeviceProfile built with null, whatever
            // was asked.
            var profiles = CallRecorder<IReadOnlyProfileRepository>.Create((method, args) => Task.FromResult(new DeviceProfile(null)));
            var configurator = new LightingConfigurator(NullLogger<LightingConfigurator>.Instance, null, profiles.Object, null);

            // The first change must fail with the device's IOException passed up to the caller.
            await Assert.ThrowsAsync<IOException>(() => configurator.ChangeSpeedConfiguration(firmware.Object, new LightEffectSpeedConfigurationChange(0.3), metadata));
            gone = false;
            // The same change sent again must now complete and reach the firmware.
            await configurator.ChangeSpeedConfiguration(firmware.Object, new LightEffectSpeedConfigurationChange(0.3), metadata);

            // The recorder keeps the calls from both attempts, so a single Apply means only one
            // attempt got that far; the last SetLightSpeed is step 4 for speed 0.3, the same scale
            // as the keyboard.
            Assert.Single(firmware.Recorder.CallsTo("Apply"));
            Assert.Equal("4", firmware.Recorder.CallsTo("SetLightSpeed").Last());
        }
    }

    internal static class LightConfig
    {
        /// <summary>
        /// Posts a change of the effect alone, for 3a56.
        /// </summary>
        public static Task PostEffect(HttpClient http, LightEffectType effect) =>
            Post(http, new LightConfigurationContract("3a56", CommandType.ChangeLightConfiguration, new LightEffectConfigurationChange(effect)));

        /// <summary>Posts the change as the app's LightingConfigurationHttpClient does.</summary>
        public static async Task Post(HttpClient http, LightConfigurationContract contract)
        {
            var response = await http.PostAsync($"api/device/{contract.DevicePid}/lightconfig",
                new StringContent(JsonConvert.SerializeObject(contract), Encoding.UTF8, "application/json"));
            // Any status other than 200 fails the calling test at once, before it reads the
            // device.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        }
    }
}
