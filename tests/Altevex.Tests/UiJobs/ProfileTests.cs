/*
 * Drives the profile request handler the way the profile bar does, and checks each step against
 * the active profile the background process reports over HTTP. The mouse's LEDs are first set to a
 * colour unlikely to survive from an earlier run. That way a new profile can be shown to copy the
 * current lights, and the source profile to keep them. The test then renames, switches back,
 * deletes, and tries to delete the active profile, and ends by moving the keyboard to its next
 * hardware slot.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceConfig.Lighting;
using Altevex.AltevexApplication.DeviceConfig.Profiles;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.SharedCore.IPC.DTO.Results;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Xunit;
using Xunit.Abstractions;

namespace Altevex.Tests.UiJobs
{
    /// <summary>
    /// The profile bar and the settings tab's profile list: profiles are kept by the background
    /// process, so they are read back through it.
    /// </summary>
    [Collection(UiJobsCollection.Name)]
    public class ProfileTests
    {
        private readonly UiJobsFixture _fixture;

        public ProfileTests(UiJobsFixture fixture, ITestOutputHelper output)
        {
            _fixture = fixture;
            fixture.Output = output;
        }

        [Fact]
        public async Task A_profile_made_from_the_UI_keeps_the_current_configuration_and_is_renamed_switched_and_deleted()
        {
            var mouse = await _fixture.DeviceId(UiJobsFixture.MousePid);
            var handler = _fixture.Services.GetRequiredService<IProfileRequestHandler>();
            // Red is random in 0 to 255, so colours left by earlier runs rarely match.
            var colour = Color.FromArgb(Random.Shared.Next(256), 40, 90);
            Assert.True(await _fixture.Services.GetRequiredService<ILightingConfigurator>().ChangeLightColorConfiguration(mouse,
                new LightColorConfigurationChange(Enumerable.Range(0, 4).Select(led => new LedColor(led, colour)))));
            var previous = await ActiveProfile();

            var created = await handler.CreateNewProfileForDevice(mouse, "UI jobs");

            // Creating a profile makes it the active one, which the next assertion checks.
            var active = await ActiveProfile();
            Assert.Equal(created.ProfileId, active.ProfileMetadata.ProfileId);
            Assert.All(active.LightConfiguration.CustomLightSettings.LedColors.Values, led => Assert.Equal(colour.ToArgb(), led.Color.ToArgb()));

            await handler.Rename(mouse, created.ProfileId, "UI jobs renamed");
            // The listing is re-read through Poll.Eventually with the name predicate, and the name
            // it yields is compared.
            Assert.Equal("UI jobs renamed", await Poll.Eventually(async () => (await handler.GetAvailableProfiles(UiJobsFixture.MousePid))
                .AvailableProfiles.Single(profile => profile.ProfileId == created.ProfileId).ProfileName, name => name == "UI jobs renamed"));

            try
            {
                await handler.ChangeProfile(mouse, previous.ProfileMetadata.ProfileId);
            }
            catch (HttpRequestException)
            {
                // A profile with an equalizer: the switch is stored and the lights pushed, but
                // pushing the equalizer needs the Windows audio stack, which answers 500 here.
            }
            // Read after the catch: the switch counts as done even when the equalizer push failed.
            var switchedBack = await ActiveProfile();
            Assert.Equal(previous.ProfileMetadata.ProfileId, switchedBack.ProfileMetadata.ProfileId);
            // The profile it was made from kept its configuration.
            Assert.All(switchedBack.LightConfiguration.CustomLightSettings.LedColors.Values, led => Assert.Equal(colour.ToArgb(), led.Color.ToArgb()));

            // Deleting the non-active copy is allowed, and it must drop out of the mouse's profile
            // list.
            await handler.DeleteProfile(mouse, created.ProfileId);
            Assert.DoesNotContain((await handler.GetAvailableProfiles(UiJobsFixture.MousePid)).AvailableProfiles, profile => profile.ProfileId == created.ProfileId);
            // The active profile is not deleted (409).
            await Assert.ThrowsAnyAsync<HttpRequestException>(() => handler.DeleteProfile(mouse, previous.ProfileMetadata.ProfileId));

            // The keyboard's hardware slots.
            var keyboard = await _fixture.DeviceId(UiJobsFixture.KeyboardPid);
            var slots = (await handler.GetAvailableHardwareProfiles(UiJobsFixture.KeyboardPid)).ToList();
            // The next slot wraps around: with five slots and slot 4 active, (4 + 1) % 5 gives 0.
            var next = (slots.Single(slot => slot.IsActive).SlotNumber + 1) % slots.Count;
            await handler.ChangeHardwareProfile(keyboard, next);
            Assert.Equal(next, (await handler.GetAvailableHardwareProfiles(UiJobsFixture.KeyboardPid)).Single(slot => slot.IsActive).SlotNumber);
        }

        /// <summary>
        /// Fetches the mouse's active profile from the background process's HTTP API and
        /// deserializes it with Newtonsoft.
        /// </summary>
        private async Task<DeviceProfileDto> ActiveProfile()
        {
            return JsonConvert.DeserializeObject<DeviceProfileDto>(await _fixture.Http.GetStringAsync($"api/device/{UiJobsFixture.MousePid}/profile/active"));
        }
    }
}
