/*
 * Checks a headset settings update end to end against the shared running background process: the
 * WPF app's profile client sends it, the test polls both the active profile over HTTP and the
 * exported settings file, then compares every field. Metadata for the headset sits in the host's
 * metadata folder only for the span of that exchange and is removed in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication.ConfigureDevice.Profiles.Models;
using Altevex.AltevexApplication.DeviceConfig.Headset.Models.Configuration;
using Altevex.BackgroundProcess.DeviceProfiles.Services;
using Altevex.Infrastructure.IPC;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceConfiguration;
using Altevex.SharedCore.Entities.DeviceProfiles;
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;
using Altevex.Tests.BackgroundProcess;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Altevex.Tests.HeadsetAudio
{
    /// <summary>
    /// The headset's settings in its active profile, through the running background process: the
    /// WPF app's profile client (006) sends them for the headset 3a3b, the process stores them and,
    /// for this headset, writes them to the settings file in the common data folder. The process
    /// initializes a profile from its device's metadata before it stores a change (without it the
    /// change is dropped), so the test puts metadata for the headset in place for its run; there is
    /// no stand-in headset otherwise (its audio is not reachable here, and the WPF app's metadata
    /// reader has no headset family).
    /// </summary>
    [Collection(BackgroundProcessCollection.Name)]
    public class HeadsetProfileTests
    {
        /// <summary>
        /// Pid the HTTP routes take, and the pid and mainPid the metadata below declares.
        /// </summary>
        private const string Headset = "3a3b";

        /// <summary>
        /// Declares ten equalizer bands, matching the ten bands the update sends, and the headset
        /// family the process initializes the profile from.
        /// </summary>
        private const string HeadsetMetadata = @"{ ""version"": 1, ""supportedPlatformDllVersion"": 1, ""vid"": ""1e7d"", ""pid"": ""3a3b"", ""mainPid"": ""3a3b"",
            ""donglePid"": ""0000"", ""deviceName"": { ""name"": ""Stand-in"", ""suffix"": ""Headset"" }, ""deviceFamily"": ""Headset"", ""dll"": ""libStandInDevice.so"",
            ""capabilities"": [""Wireless"", ""SoftwareProfiles"", ""RequiresSoftwareAssignments""], ""buttons"": [{ ""id"": 0, ""layer"": ""Normal"" }],
            ""headsetCapabilities"": { ""eqBandCount"": 10, ""sideToneVolumePartId"": 7, ""sideToneMutePartId"": 8 } }";
        private readonly BackgroundProcessHost _host;
        private readonly DeviceProfileHttpClient _client;

        public HeadsetProfileTests(BackgroundProcessHost host)
        {
            _host = host;
            _client = AppClients.Profiles(host);
        }

        [Fact]
        public async Task The_headset_settings_of_the_active_profile_are_stored_read_back_and_exported()
        {
            // A fresh level each run, rounded to two places, lets both polls tell this run's write
            // from a value an earlier run left in the database or the export file.
            var level = Math.Round(new Random().NextDouble(), 2);
            // Every headset setting is set, and the ten bands get gains i - 4.5, from -4.5 for
            // band 0 up to 4.5 for band 9; treble boost gets a level but is not enabled.
            var update = new DeviceProfileConfigurationUpdateDto
            {
                HeadsetSettings = new GeneralHeadsetConfiguration
                {
                    Audio3DConfiguration = new Audio3DConfiguration(true, Waves3DAudioPreset.Music),
                    ChannelMixConfiguration = new ChannelMixConfiguration { Level = level },
                    GameDialogLevelConfiguration = new GameDialogLevelConfiguration { State = ActiveState.Active, Level = 0.25 },
                    GameSpatializerConfiguration = new GameSpatializerConfiguration { Active = true },
                    NoiseGateThresholdConfiguration = new NoiseGateThresholdConfiguration { Active = true, Level = 0.75 },
                    SuperHumanHearingConfiguration = new SuperHumanHearingConfiguration(true, 0.5, SuperHumanHearingPreset.Stealth),
                    VariableMicMonitoringConfiguration = new VariableMicMonitoringConfiguration(true, 0.4),
                    VolumeConfiguration = new VolumeConfiguration { InputVolume = 0.8, InputMute = MuteState.Unmuted }
                },
                Equalizer = new EqualizerConfiguration(true, Enumerable.Range(0, 10).ToDictionary(i => i, i => new EqualizerBand(i, i - 4.5)),
                    new SoundBoostConfiguration { IsBassBoostEnabled = true, BassBoostLevel = 0.3, TrebleBoostLevel = 0.6 })
            };
            // The host's storage options give the folders the process reads metadata from and
            // exports settings to.
            var options = _host.Host.Services.GetRequiredService<LocalDataStorageOptions>();
            var exportFile = Path.Combine(options.CommonDataPath, HeadphonesConfigurationExportDecorator.ConfigurationFileName);
            var metadataFile = Path.Combine(options.MetadataPath, "Device_Stand-inHeadset_v1.json");
            // Has to be in place before the update below is sent.
            File.WriteAllText(metadataFile, HeadsetMetadata);
            GenericDeviceProfile profile;
            JObject exported;
            try
            {
                // The store and the export may follow after this call returns, hence the two
                // polls.
                await _client.UpdateCurrentProfileConfiguration(Headset, update);

                // Waits for this run's level; HeadsetConfiguration is null until settings exist,
                // and ?. keeps the condition false meanwhile.
                profile = await Poll.Eventually(() => _client.GetActiveDeviceProfile(Headset),
                    p => p.HeadsetConfiguration?.ChannelMixConfiguration.Level == level);
                // Null while the file is missing, and each ?. step keeps the condition false until
                // the file holds this run's level.
                exported = await Poll.Eventually(() => Task.FromResult(File.Exists(exportFile) ? JObject.Parse(File.ReadAllText(exportFile)) : null),
                    json => (double?)json?["headsetSettings"]?["channelMixConfiguration"]?["level"] == level);
            }
            finally
            {
                // Removed whether or not the polls succeed, so later tests find no headset
                // metadata.
                File.Delete(metadataFile);
            }
            var settings = profile.HeadsetConfiguration;
            // Audio3DConfiguration(true, Music) is read back with State Active.
            Assert.Equal((ActiveState.Active, Waves3DAudioPreset.Music), (settings.Audio3DConfiguration.State, settings.Audio3DConfiguration.Preset));
            // Game dialog level was set through State and is read back through Active.
            Assert.Equal((true, 0.25, true), (settings.GameDialogLevelConfiguration.Active, settings.GameDialogLevelConfiguration.Level, settings.GameSpatializerConfiguration.Active));
            Assert.Equal((true, 0.75), (settings.NoiseGateThresholdConfiguration.Active, settings.NoiseGateThresholdConfiguration.Level));
            Assert.Equal((true, 0.5, SuperHumanHearingPreset.Stealth), (settings.SuperHumanHearingConfiguration.Active, settings.SuperHumanHearingConfiguration.Level, settings.SuperHumanHearingConfiguration.Preset));
            Assert.Equal((true, 0.4, 0.8, MuteState.Unmuted), (settings.VariableMicMonitoringConfiguration.Active, settings.VariableMicMonitoringConfiguration.Level, settings.VolumeConfiguration.InputVolume, settings.VolumeConfiguration.InputMute));
            // Bands ordered by key must give -4.5, -3.5 up to 4.5, as sent.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => i - 4.5), profile.Equalizer.Bands.OrderBy(b => b.Key).Select(b => b.Value.GainValue));
            // Treble boost reads false since it was never enabled, yet its level 0.6 is kept.
            Assert.Equal((true, 0.3, false, 0.6), (profile.Equalizer.SoundBoostConfiguration.IsBassBoostEnabled, profile.Equalizer.SoundBoostConfiguration.BassBoostLevel,
                profile.Equalizer.SoundBoostConfiguration.IsTrebleBoosEnabled, profile.Equalizer.SoundBoostConfiguration.TrebleBoostLevel));
            // The export names the device by pid and holds the enums as strings.
            Assert.Equal((Headset, "Active", "Music", "Stealth"), ((string)exported["profileMetadata"]["devicePid"],
                (string)exported["headsetSettings"]["audio3DConfiguration"]["state"], (string)exported["headsetSettings"]["audio3DConfiguration"]["preset"],
                (string)exported["headsetSettings"]["superHumanHearingConfiguration"]["preset"]));
        }
    }
}
