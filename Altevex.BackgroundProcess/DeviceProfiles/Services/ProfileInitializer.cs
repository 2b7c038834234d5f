/*
 * Completes a profile in place with defaults for the sections its device supports, keeping values
 * that are already present, and returns the same instance. The device family is settled first
 * because it decides which family-specific defaults apply; headsets get an equalizer, sound boost
 * and general headset settings. Devices with light capabilities get a standard light
 * configuration. Devices reporting software or hardware profile support get an empty key
 * assignment configuration.
 */
using Altevex.BackgroundProcess.DeviceProfiles.Models;
using Altevex.BackgroundProcess.KeyAssignment;
using Altevex.BackgroundProcess.Metadata;
using Altevex.AltevexApplication.DeviceConfig.Headset.Models.Configuration;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.SharedCore.Entities.LightingConfiguration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Altevex.BackgroundProcess.DeviceProfiles.Services
{
    internal static class ProfileInitializer
    {
        internal static DeviceProfile InitializeProfile(DeviceProfile profile, BackgroundServiceMetadataDto deviceMetadata)
        {
            // An Unknown family is replaced from the metadata before the family switch runs, so a
            // headset profile stored without a family still gets headset defaults.
            if (profile.ProfileMetadata.DeviceFamily == DeviceFamily.Unknown)
            {
                profile.ProfileMetadata.DeviceFamily = deviceMetadata.DeviceFamily;
            }

            InitializeSettingsForDeviceFamily(profile, deviceMetadata);

            // Added only when missing. The default uses Standard mode, empty custom settings and
            // full intensity of 1.
            if (deviceMetadata.LightCapabilities is not null && profile.LightConfiguration is null)
            {
                profile.LightConfiguration = new DeviceLightConfiguration(LightConfigMode.Standard, new CustomLightSettings(), new IlluminationIntensity(1d, true));
            }

            if (profile.AssignmentConfiguration == null)
            {
                // Capabilities are matched by exact string, so a device listing neither name keeps
                // a null assignment configuration.
                if (deviceMetadata.Capabilities.Contains("SoftwareProfiles") || deviceMetadata.Capabilities.Contains("HardwareProfiles"))
                {
                    profile.AssignmentConfiguration = AssignmentProfileConfiguration.FromFunctionAssignments(new List<FunctionAssignment>());
                }
            }

            return profile;
        }

        private static void InitializeSettingsForDeviceFamily(DeviceProfile profile, BackgroundServiceMetadataDto metadata)
        {
            // Only Headset has a case; every other family gets no family-specific defaults.
            switch (profile.ProfileMetadata.DeviceFamily)
            {
                case DeviceFamily.Headset:
                    InitializeHeadsetSettings(profile, metadata);
                    break;
            }
        }

        private static void InitializeHeadsetSettings(DeviceProfile currentProfile, BackgroundServiceMetadataDto metadata)
        {
            // A missing equalizer, a missing band map and an empty band map are all treated the
            // same way: a fresh active equalizer is built with EqBandCount bands, indices 0 to
            // count minus 1, each created with value 0.
            if (currentProfile.Equalizer == null || currentProfile.Equalizer.Bands == null || currentProfile.Equalizer.Bands.Count == 0)
            {
                var bandsCount = metadata.HeadsetCapabilities.EqBandCount;
                var emptyEqualizerBands = Enumerable.Range(0, bandsCount).ToDictionary(x => x, x => new EqualizerBand(x, 0));

                currentProfile.Equalizer = new EqualizerConfiguration(true, emptyEqualizerBands, GetDefaultSoundBoost());
            }

            // Tops up a stored equalizer whose band count differs from the device's. For
            // EqBandCount 10 and stored keys 0 to 4, bands 5 to 9 are added and bands 0 to 4 keep
            // their values. Existing keys are never removed, so 12 stored bands against a count of
            // 10 stay 12. Because the check compares counts, keys {0, 2, 7} against a count of 3
            // are left unchanged.
            if (currentProfile.Equalizer.Bands.Count != metadata.HeadsetCapabilities.EqBandCount)
            {
                for (int i = 0; i < metadata.HeadsetCapabilities.EqBandCount; i++)
                {
                    if (!currentProfile.Equalizer.Bands.ContainsKey(i))
                    {
                        currentProfile.Equalizer.Bands[i] = new EqualizerBand(i, 0);
                    }
                }
            }

            if (currentProfile.Equalizer.SoundBoostConfiguration is null)
            {
                currentProfile.Equalizer.SoundBoostConfiguration = GetDefaultSoundBoost();
            }

            if (currentProfile.HeadsetSettings is null)
            {
                currentProfile.HeadsetSettings = new GeneralHeadsetConfiguration
                {
                    Audio3DConfiguration = new Audio3DConfiguration(false, Waves3DAudioPreset.Simple),
                    AutomaticStandbyConfiguration = new AutomaticStandbyConfiguration(),
                    ChannelMixConfiguration = new ChannelMixConfiguration(),
                    GameDialogLevelConfiguration = new GameDialogLevelConfiguration(),
                    GameSpatializerConfiguration = new GameSpatializerConfiguration(),
                    NoiseGateThresholdConfiguration = new NoiseGateThresholdConfiguration(),
                    PowerSavingConfiguration = new PowerSavingConfiguration(),
                    SuperHumanHearingConfiguration = new SuperHumanHearingConfiguration(false, 0, SuperHumanHearingPreset.Indoor),
                    VariableMicMonitoringConfiguration = new VariableMicMonitoringConfiguration(false, 0),
                    VolumeConfiguration = new VolumeConfiguration()
                };
            }
        }

        private static SoundBoostConfiguration GetDefaultSoundBoost()
        {
            return new SoundBoostConfiguration
            {
                BassBoostLevel = 0,
                IsBassBoostEnabled = false,
                TrebleBoostLevel = 0,
                IsTrebleBoosEnabled = false
            };
        }
    }
}
