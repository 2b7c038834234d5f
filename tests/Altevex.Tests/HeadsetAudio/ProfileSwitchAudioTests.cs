/*
 * Runs ProfileSwitchService against call recorders for every collaborator, so a headset profile
 * switch shows up as the exact ordered list of audio calls it makes and the profile change it
 * queues. Switch wires them: the profile repository returns the given profile, the connection
 * handler returns fixed headset metadata, and the audio handler returns the recording
 * IAudioCommunication. The HeadsetConfigurator between service and audio is the real one. No
 * running background process is involved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceConfig.Headset.Models.Configuration;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.AudioSettings.Services;
using Altevex.BackgroundProcess.DeviceProfiles.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Models;
using Altevex.BackgroundProcess.DeviceProfiles.Services;
using Altevex.BackgroundProcess.LightConfiguration.Abstractions;
using Altevex.BackgroundProcess.Metadata;
using Altevex.BackgroundProcess.SignalR;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Abstractions.SignalR;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceConfiguration;
using Altevex.SharedCore.Entities.DeviceProfiles;
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;
using Altevex.SharedCore.Entities.Serialization;
using Altevex.SharedCore.Messaging.Channels;
using Altevex.Tests.BackgroundProcess;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Altevex.Tests.HeadsetAudio
{
    /// <summary>
    /// A switch to a headset profile in the background process (ProfileSwitchService with its
    /// HeadsetConfigurator) hands the profile's equalizer and headset settings to the headset's
    /// audio communication, recorded here as the Windows audio stack is not reachable.
    /// </summary>
    public class ProfileSwitchAudioTests
    {
        /// <summary>
        /// Pid shared by the profile and the metadata, so the switch finds metadata for the
        /// profile's device.
        /// </summary>
        private const string Headset = "3a3b";

        /// <summary>
        /// Full audio sequence for an inactive equalizer with every headset setting on.
        /// </summary>
        [Fact]
        public async Task Each_stored_setting_reaches_its_own_audio_setter_and_an_inactive_equalizer_goes_as_flat_bands()
        {
            // Family, equalizer and settings are all set, so nothing is filled in from the
            // metadata.
            var profile = new DeviceProfile(new DeviceProfileMetadata { ProfileId = Guid.NewGuid(), DevicePid = Headset, DeviceFamily = DeviceFamily.Headset })
            {
                // Inactive, with two bands given out of key order at gains 6 and -3; the expected
                // "0,0" shows the profile's two bands are sent flat, not the metadata's ten.
                Equalizer = new EqualizerConfiguration(false, new Dictionary<int, EqualizerBand> { [1] = new EqualizerBand(1, 6), [0] = new EqualizerBand(0, -3) },
                    new SoundBoostConfiguration { BassBoostLevel = 0.2, IsBassBoostEnabled = true, TrebleBoostLevel = 0.7 }),
                HeadsetSettings = new GeneralHeadsetConfiguration
                {
                    Audio3DConfiguration = new Audio3DConfiguration(true, Waves3DAudioPreset.Movie),
                    ChannelMixConfiguration = new ChannelMixConfiguration { Level = 0.1 },
                    GameDialogLevelConfiguration = new GameDialogLevelConfiguration { State = ActiveState.Active, Level = 0.3 },
                    GameSpatializerConfiguration = new GameSpatializerConfiguration { Active = true },
                    NoiseGateThresholdConfiguration = new NoiseGateThresholdConfiguration { Active = true, Level = 0.4 },
                    SuperHumanHearingConfiguration = new SuperHumanHearingConfiguration(true, 0.5, SuperHumanHearingPreset.FootSteps),
                    VariableMicMonitoringConfiguration = new VariableMicMonitoringConfiguration(true, 0.6),
                    VolumeConfiguration = new VolumeConfiguration { InputMute = MuteState.Unmuted, InputVolume = 0.9 }
                }
            };

            // Only the audio calls matter here; the queued change is dropped.
            var (calls, _) = await Switch(profile);

            // Order is part of the check; bass boost goes on as True and treble off as False
            // because only bass was enabled, and enum values show as numbers.
            Assert.Equal(new[]
            {
                "SetOutputEQ 0,0", "SetBassBoostLevel 0.2", "SetBassBoostOnOff True", "SetTrebleBoostLevel 0.7", "SetTrebleBoostOnOff False",
                "Set3DAudioActiveState 1", "Set3DAudioPreset 1", "SetChannelMix 0.1", "SetGameDialogueBoost 1", "SetGameDialogueBoostLevel 0.3",
                "SetGameSpatializerActiveState True", "SetMicMonitor 0.6", "SetMicMonitorActive True", "SetNoiseGateOnOff True", "SetNoiseGateLevel 0.4",
                "SetSuperHumanHearingLevel 0.5", "SetSuperHumanHearingPreset 1", "SetSuperHumanHearingActive 1",
                "SetWindowsDeviceInputMute False", "SetWindowsDeviceInputVolume 0.9"
            }, calls);
        }

        /// <summary>
        /// A headset profile never initialized gets its defaults from the headset's metadata before
        /// it is applied: its equalizer has the metadata's band count, and its 3D audio is off with
        /// a preset the audio layer selects (Game), so the preset does not switch 3D audio on. The
        /// initialized profile is queued to be stored.
        /// </summary>
        [Fact]
        public async Task A_new_headset_profile_is_initialized_from_the_metadata_and_keeps_3d_audio_off()
        {
            // Only id and pid, with no family, equalizer or settings, as a profile never
            // initialized has.
            var profile = new DeviceProfile(new DeviceProfileMetadata { ProfileId = Guid.NewGuid(), DevicePid = Headset });

            var (calls, queued) = await Switch(profile);

            // new double[10] joined gives ten zeros separated by commas, the metadata's band count
            // at flat gain; all other calls are filtered out.
            Assert.Equal(new[] { "SetOutputEQ " + string.Join(",", new double[10]), "Set3DAudioActiveState 0", "Set3DAudioPreset 0" },
                calls.Where(c => c.StartsWith("SetOutputEQ") || c.StartsWith("Set3DAudio")));
            // The queued change names the headset and the switched profile, so the initialized
            // profile gets stored under them.
            Assert.Equal((Headset, profile.ProfileMetadata.ProfileId), (queued.Pid, queued.OptionalProfileId));
        }

        /// <summary>
        /// Switches the stand-in headset (metadata: 10 equalizer bands, software profiles) to the
        /// profile; gives the audio calls made, each as its name and arguments (enums as numbers,
        /// arrays joined by commas), and the profile change queued.
        /// </summary>
        private static async Task<(string[] Calls, DeviceProfileChange Queued)> Switch(DeviceProfile profile)
        {
            // Headset metadata as the connection handler hands it back: ten equalizer bands,
            // wireless and software profiles.
            var metadata = new GenericResourceResultContainer<BackgroundServiceMetadataDto>(new BackgroundServiceMetadataDto
            {
                PID = Headset, MainPid = Headset, DeviceFamily = DeviceFamily.Headset,
                Capabilities = new List<string> { "Wireless", "SoftwareProfiles" },
                HeadsetCapabilities = new HeadsetCapabilitiesDto { EqBandCount = 10 }
            }, "", "");
            // Every audio setter answers true; the recorder keeps each call as a line for
            // CallLines.
            var (audio, recorder) = CallRecorder<IAudioCommunication>.Create((method, args) => Task.FromResult(true));
            // Any request for the audio device returns the recording IAudioCommunication.
            var (audioHandler, _) = CallRecorder<IAudioDeviceHandler>.Create((method, args) => Task.FromResult(audio));
            // Metadata lookups return the container above; every other call returns a null
            // IFirmwareCommunication.
            var (connections, _) = CallRecorder<IDeviceConnectionHandler>.Create((method, args) =>
                method.Name == nameof(IDeviceConnectionHandler.GetMetadataForDevicePid) ? Task.FromResult(metadata) : (object)Task.FromResult<IFirmwareCommunication>(null));
            // The repository returns the given profile by id; its other calls complete at once.
            var (profiles, _) = CallRecorder<IUserProfileRequestRepository>.Create((method, args) =>
                method.Name == nameof(IUserProfileRequestRepository.GetDeviceProfileById) ? Task.FromResult(profile) : (object)Task.CompletedTask);
            // Lighting calls succeed and are not checked.
            var (lights, _) = CallRecorder<ILightingConfigurator>.Create((method, args) => Task.FromResult(true));
            // Hub calls return null and are not checked.
            var (hub, _) = CallRecorder<IHubContext<DeviceStatusCallbackHub, IDeviceStatusCallbackHubClient>>.Create((method, args) => null);
            // The channel recorder is kept to read what SwitchProfile writes.
            var (channel, queued) = CallRecorder<ICommandChannelWriter<DeviceProfileChange>>.Create((method, args) => Task.CompletedTask);
            // The real HeadsetConfigurator, so the audio calls come from its own mapping of the
            // profile.
            var service = new ProfileSwitchService(profiles, lights, connections,
                new HeadsetConfigurator(audioHandler, NullLogger<HeadsetConfigurator>.Instance), hub, channel);

            await service.SwitchProfile(Headset, profile.ProfileMetadata.ProfileId);

            var calls = recorder.CallLines().ToArray();
            // The first argument of the single write to the channel is the queued change;
            // SingleOrDefault throws if more than one was written.
            return (calls, (DeviceProfileChange)queued.Calls.SingleOrDefault().Args?[0]);
        }
    }
}
