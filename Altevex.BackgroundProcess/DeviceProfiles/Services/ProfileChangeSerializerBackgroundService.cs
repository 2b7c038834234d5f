/*
 * Runs in the background, taking DeviceProfileChange messages from a command channel and applying
 * each one to a stored profile. A change without a profile id targets the device's active profile,
 * looked up by PID; a change with an id targets that profile. Either way the profile is loaded,
 * completed by ProfileInitializer against the device's metadata, passed to the change action and
 * written back. Failures are logged inside the message handler and not rethrown from it.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.DeviceProfiles.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Models;
using Altevex.BackgroundProcess.Metadata;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Messaging.Channels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.DeviceProfiles.Services
{
    public class ProfileChangeSerializerBackgroundService : BackgroundService
    {
        private readonly ICommandChannelReader<DeviceProfileChange> _channel;
        private readonly IUpdateProfileRepository _profileRepository;
        private readonly IDeviceResourceReader<BackgroundServiceMetadataDto> _deviceResources;
        private readonly ILogger<ProfileChangeSerializerBackgroundService> _logger;

        public ProfileChangeSerializerBackgroundService(ICommandChannelReader<DeviceProfileChange> channel,
                                                        IUpdateProfileRepository profileRepository,
                                                        IDeviceResourceReader<BackgroundServiceMetadataDto> deviceResources,
                                                        ILogger<ProfileChangeSerializerBackgroundService> logger)
        {
            _channel = channel;
            _profileRepository = profileRepository;
            _deviceResources = deviceResources;
            _logger = logger;
        }

        /// <summary>
        /// Awaiting the channel task keeps ExecuteAsync running for as long as channel handling
        /// runs; the stopping token is handed to the reader.
        /// </summary>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            Task handleChannelTask = _channel.ReadFromChannelAndHandle(HandleProfileUpdateMessage, stoppingToken);

            await Task.WhenAll(handleChannelTask);
        }

        /// <summary>
        /// Catching every exception here means a failed lookup, initialization, action or save
        /// never reaches the channel reader; that change is dropped after logging.
        /// </summary>
        private async Task HandleProfileUpdateMessage(DeviceProfileChange arg)
        {
            try
            {
                if (!arg.OptionalProfileId.HasValue)
                {
                    await UpdateActiveDeviceProfile(arg);
                }
                else
                {
                    await UpdateDeviceProfile(arg.OptionalProfileId.Value, arg.ChangeAction);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error handling new profile update");
            }
        }

        /// <summary>
        /// The profile is initialized before the action runs, so the action sees the sections the
        /// device supports already filled. It is saved only after the action, so the stored copy
        /// holds both the defaults and the change.
        /// </summary>
        private async Task UpdateActiveDeviceProfile(DeviceProfileChange arg)
        {
            var currentActiveProfile = await RetrieveCurrentDeviceProfile(arg.Pid);
            currentActiveProfile = await EnsureProfileInitializationComplete(currentActiveProfile);

            arg.ChangeAction(currentActiveProfile);

            await _profileRepository.UpdateCurrentDeviceProfile(arg.Pid, currentActiveProfile);
        }

        /// <summary>
        /// Follows the same load, initialize, act and save sequence as the active-profile path, but
        /// keyed by profile id, so the PID carried in the change is not used here.
        /// </summary>
        private async Task UpdateDeviceProfile(Guid profileId, Action<DeviceProfile> changeAction)
        {
            var currentActiveProfile = await _profileRepository.GetDeviceProfileById(profileId);
            currentActiveProfile = await EnsureProfileInitializationComplete(currentActiveProfile);

            changeAction(currentActiveProfile);

            await _profileRepository.UpdateProfile(profileId, currentActiveProfile);
        }

        /// <summary>
        /// Logs with the PID for context and rethrows, so the outer handler still sees the failure.
        /// </summary>
        private async Task<DeviceProfile> RetrieveCurrentDeviceProfile(string pid)
        {
            try
            {
                return await _profileRepository.GetActiveDeviceProfile(pid);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Error retrieving active profile for device {pid}");
                throw;
            }
        }

        /// <summary>
        /// Finds the device by comparing each known resource's MainPid with the PID in the profile
        /// metadata. SingleOrDefault throws if two resources share that PID. If nothing matches,
        /// InvalidOperationException is raised, so a profile for a device that is not currently
        /// known cannot be saved through this service.
        /// </summary>
        private async Task<DeviceProfile> EnsureProfileInitializationComplete(DeviceProfile currentProfile)
        {
            IEnumerable<GenericResourceResultContainer<BackgroundServiceMetadataDto>> resources = await _deviceResources.ReadKnownDeviceResources();

            GenericResourceResultContainer<BackgroundServiceMetadataDto> deviceResource = resources.SingleOrDefault(x => x.Resource.MainPid == currentProfile.ProfileMetadata.DevicePid);

            if (deviceResource == null)
            {
                throw new InvalidOperationException($"Profile for unknown device with PID '{currentProfile.ProfileMetadata.DevicePid}' cannot be updated");
            }

            return ProfileInitializer.InitializeProfile(currentProfile, deviceResource.Resource);
        }
    }
}
