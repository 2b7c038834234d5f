/*
 * Switches a device between profiles and pushes the chosen profile's settings to the device.
 * Software profiles are read from the profile repository, marked active for the PID, and applied
 * section by section through the lighting and headset configurators. Hardware profiles are
 * switched in firmware by slot number and announced to every SignalR client. Which path a device
 * may use is decided by whether it reports the HardwareProfiles capability. Profile count and
 * current hardware slot are read directly from the firmware communication for the PID.
 */
using Microsoft.AspNetCore.SignalR;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.AudioSettings;
using Altevex.BackgroundProcess.DeviceProfiles.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Models;
using Altevex.BackgroundProcess.LightConfiguration.Abstractions;
using Altevex.BackgroundProcess.Metadata;
using Altevex.BackgroundProcess.SignalR;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Abstractions.SignalR;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.SharedCore.Messaging.Channels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.DeviceProfiles.Services
{
    public class ProfileSwitchService : IProfileSwitchService
    {
        private readonly IUserProfileRequestRepository _profileRepository;
        private readonly ILightingConfigurator _lightingConfigurator;
        private readonly IDeviceConnectionHandler _deviceConnectionHandler;
        private readonly IHeadsetConfigurator _headsetConfigurator;
        private readonly IHubContext<DeviceStatusCallbackHub, IDeviceStatusCallbackHubClient> _hub;

        private readonly ICommandChannelWriter<DeviceProfileChange> _channel;

        public ProfileSwitchService(IUserProfileRequestRepository profileRepository,
                                   ILightingConfigurator lightingConfigurator,
                                   IDeviceConnectionHandler deviceConnectionHandler,
                                   IHeadsetConfigurator headsetConfigurator,
                                   IHubContext<DeviceStatusCallbackHub, IDeviceStatusCallbackHubClient> hub,
                                   ICommandChannelWriter<DeviceProfileChange> _channel)
        {
            _profileRepository = profileRepository;
            _lightingConfigurator = lightingConfigurator;
            _deviceConnectionHandler = deviceConnectionHandler;
            _headsetConfigurator = headsetConfigurator;
            _hub = hub;
            this._channel = _channel;
        }

        /// <summary>
        /// Each non-null section is applied in turn: light, then assignment, equalizer and headset.
        /// An exception from any configurator call ends the method and leaves later sections
        /// unsent, even though the profile has already been recorded as active.
        /// </summary>
        public async Task SwitchProfile(string pid, Guid profileId)
        {
            var metadata = await _deviceConnectionHandler.GetMetadataForDevicePid(pid);

            // Devices reporting HardwareProfiles are rejected here; SwitchToHardwareProfile is the
            // path for them.
            if (metadata.Resource.Capabilities.Contains("HardwareProfiles"))
            {
                throw new NotSupportedException($"Switching between hardware profiles for device {pid} is not supported by this method");
            }

            var selectedProfile = await _profileRepository.GetDeviceProfileById(profileId);

            // A stored profile without sound boost is completed by ProfileInitializer before its
            // sections are applied, and a change carrying this profile id is queued for the
            // background service that reads DeviceProfileChange messages.
            if (selectedProfile?.Equalizer?.SoundBoostConfiguration is null)
            {
                selectedProfile = ProfileInitializer.InitializeProfile(selectedProfile, metadata.Resource);

                var action = new Action<DeviceProfile>(profile =>
                {
                    profile = selectedProfile;
                    return;
                });

                await _channel.WriteAsync(new DeviceProfileChange(pid, profileId, action));
            }
            var comm = await _deviceConnectionHandler.GetFirmwareCommunicationForDevicePid(pid);

            await _profileRepository.SetActiveProfileForDevice(pid, profileId);

            if (selectedProfile.LightConfiguration is not null)
            {
                await ApplyLightConfiguration(pid, comm, metadata, selectedProfile.LightConfiguration);
            }

            if (selectedProfile.AssignmentConfiguration is not null)
            {
                await ApplyAssignmentConfiguration();
            }

            if (selectedProfile.Equalizer is not null)
            {
                await ApplyEqualizerConfiguration(pid, selectedProfile.Equalizer);
            }

            if (selectedProfile.HeadsetSettings is not null)
            {
                await ApplyHeadsetSettings(pid, selectedProfile.HeadsetSettings);
            }
        }

        /// <summary>
        /// Works only for devices that report HardwareProfiles. A false result from
        /// SetCurrentProfile sends no message and raises no error. On success, the message carries
        /// a null profile id and the slot number.
        /// </summary>
        public async Task SwitchToHardwareProfile(string pid, int profileSlotNumber)
        {
            var metadata = await _deviceConnectionHandler.GetMetadataForDevicePid(pid);

            if (!metadata.Resource.Capabilities.Contains("HardwareProfiles"))
            {
                throw new NotSupportedException($"Switching between hardware profiles is not supported on device {pid}");
            }

            var firmwareCommunication = await _deviceConnectionHandler.GetFirmwareCommunicationForDevicePid(pid);

            var hardwareProfileChangeSuccess = await firmwareCommunication.SetCurrentProfile(profileSlotNumber);

            if (hardwareProfileChangeSuccess)
            {
                var resultMessage = new ProfileChangeSignalRMessage(pid, null, profileSlotNumber, true);

                await _hub.Clients.All.SendProfileChange(resultMessage);
            }
        }

        /// <summary>
        /// Makes no capability check, so the answer comes straight from the device's firmware
        /// communication.
        /// </summary>
        public async Task<int> GetProfileCount(string pid)
        {
            var firmwareCommunication = await _deviceConnectionHandler.GetFirmwareCommunicationForDevicePid(pid);

            return await firmwareCommunication.GetProfileCount();
        }

        public async Task<int> GetActiveHardwareProfile(string pid)
        {
            var firmwareCommunication = await _deviceConnectionHandler.GetFirmwareCommunicationForDevicePid(pid);

            return await firmwareCommunication.GetCurrentProfile();
        }

        /// <summary>
        /// Sends each headset setting as a separate awaited call in a fixed order. Every
        /// sub-configuration is read without a null check, as produced by ProfileInitializer's
        /// defaults; a null one throws at its first use and leaves the later settings unsent.
        /// </summary>
        private async Task ApplyHeadsetSettings(string pid, GeneralHeadsetConfiguration headsetConfiguration)
        {
            await _headsetConfigurator.Change3DAudioActiveState(pid, headsetConfiguration.Audio3DConfiguration.State);

            await _headsetConfigurator.Change3DAudioPreset(pid, headsetConfiguration.Audio3DConfiguration.Preset);

            await _headsetConfigurator.ChangeChannelMixLevel(pid, headsetConfiguration.ChannelMixConfiguration.Level);

            await _headsetConfigurator.ChangeGameDialogActiveState(pid, headsetConfiguration.GameDialogLevelConfiguration.State);

            await _headsetConfigurator.ChangeGameDialogLevel(pid, headsetConfiguration.GameDialogLevelConfiguration.Level);

            await _headsetConfigurator.ChangeGameSpatializerActiveState(pid, headsetConfiguration.GameSpatializerConfiguration.Active);

            await _headsetConfigurator.ChangeMicMonitorLevel(pid, headsetConfiguration.VariableMicMonitoringConfiguration.Level);

            await _headsetConfigurator.ChangeMicMonitorActiveState(pid, headsetConfiguration.VariableMicMonitoringConfiguration.Active);

            await _headsetConfigurator.ChangeNoiseGateActiveState(pid, headsetConfiguration.NoiseGateThresholdConfiguration.Active);

            await _headsetConfigurator.ChangeNoiseGateLevel(pid, headsetConfiguration.NoiseGateThresholdConfiguration.Level);

            await _headsetConfigurator.ChangeSuperHumanHearingLevel(pid, headsetConfiguration.SuperHumanHearingConfiguration.Level);

            await _headsetConfigurator.ChangeSuperHumanHearingPreset(pid, headsetConfiguration.SuperHumanHearingConfiguration.Preset);

            await _headsetConfigurator.ChangeSuperHumanHearingActiveState(pid, headsetConfiguration.SuperHumanHearingConfiguration.Active);

            await _headsetConfigurator.ChangeWindowsInputMuteConfiguration(pid, headsetConfiguration.VolumeConfiguration.InputMute);

            await _headsetConfigurator.ChangeWindowsInputVolumeConfiguration(pid, headsetConfiguration.VolumeConfiguration.InputVolume);
        }

        /// <summary>
        /// Sends all bands in one call, then bass and treble boost, each level before its on/off
        /// state. SoundBoostConfiguration must be non-null here.
        /// </summary>
        private async Task ApplyEqualizerConfiguration(string pid, EqualizerConfiguration equalizer)
        {
            var eqBands = DetermineEqBandsFromConfiguration(equalizer);

            await _headsetConfigurator.ChangeAllOutputEqConfiguration(pid, eqBands);

            await _headsetConfigurator.ChangeBassBoostLevel(pid, equalizer.SoundBoostConfiguration.BassBoostLevel);
            await _headsetConfigurator.ChangeBassBoostActiveState(pid, equalizer.SoundBoostConfiguration.IsBassBoostEnabled);

            await _headsetConfigurator.ChangeTrebleBoostLevel(pid, equalizer.SoundBoostConfiguration.TrebleBoostLevel);
            await _headsetConfigurator.ChangeTrebleBoostActiveState(pid, equalizer.SoundBoostConfiguration.IsTrebleBoosEnabled);
        }

        private async Task ApplyAssignmentConfiguration()
        {
        }

        /// <summary>
        /// In Readopus mode only the effect is sent, as ReadopusCoolingLink, and the custom effect
        /// type, colors, speed and intensity are skipped. In every other mode the custom effect
        /// type is sent, followed by colors, speed and intensity, all taken from the profile.
        /// </summary>
        private async Task ApplyLightConfiguration(string pid, IFirmwareCommunication comm, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata, DeviceLightConfiguration lightConfig)
        {
            var effectChange = new LightEffectConfigurationChange(lightConfig.ConfiguredLightMode == LightConfigMode.Readopus ? LightEffectType.ReadopusCoolingLink : lightConfig.CustomLightSettings.EffectType);

            await _lightingConfigurator.ChangeEffectConfiguration(comm, pid, effectChange, metadata);

            if (lightConfig.ConfiguredLightMode != LightConfigMode.Readopus)
            {
                var colorChange = new LightColorConfigurationChange(lightConfig.CustomLightSettings.LedColors.Values);

                var speedChange = new LightEffectSpeedConfigurationChange(lightConfig.CustomLightSettings.EffectSpeed);

                await _lightingConfigurator.ChangeColorConfiguration(comm, colorChange, metadata.Resource);

                await _lightingConfigurator.ChangeSpeedConfiguration(comm, speedChange, metadata.Resource);

                await _lightingConfigurator.ChangeIlluminationIntensity(comm, lightConfig.IlluminationIntensity, metadata.Resource);
            }
        }

        /// <summary>
        /// An active equalizer yields its stored bands ordered by key, so keys {2, 0, 1} are sent
        /// as 0, 1, 2. An inactive one yields flat bands of value 0 with the same count, indexed 0
        /// to n minus 1 whatever the stored keys are: three stored bands keyed 0, 4 and 9 become
        /// bands 0, 1 and 2. The flat sequence is built lazily when enumerated.
        /// </summary>
        private IEnumerable<EqualizerBand> DetermineEqBandsFromConfiguration(EqualizerConfiguration configuration)
        {
            if (configuration.IsActive)
            {
                return configuration.Bands.OrderBy(x => x.Key).Select(x => x.Value);
            }
            int eqBandsNumber = configuration.Bands.Count;

            return Enumerable.Range(0, eqBandsNumber).Select(x =>
            {
                double flatGain = 0;

                return new EqualizerBand(x, flatGain);
            });
        }
    }
}
