/*
 * Routes assignment reads and writes according to the capability flags in the connection handler's
 * metadata. Writes go to hardware unless the device requires software assignments. Devices with
 * software profiles also get a queued profile change, and because the two checks are independent,
 * a device may get both. Reads come either from hardware or from the active profile, with a
 * built-in default for one pid when the profile has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Models;
using Altevex.BackgroundProcess.KeyAssignment.Abstractions;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.SharedCore.Messaging.Channels;

namespace Altevex.BackgroundProcess.KeyAssignment.Services
{
    public class KeyAssignmentConfigurator : IKeyAssignmentConfigurator
    {
        private readonly ICommandChannelWriter<DeviceProfileChange> _channel;
        private readonly IReadOnlyProfileRepository _profileRepository;
        private readonly ILogger<KeyAssignmentConfigurator> _logger;
        private readonly IHardwareAssignmentHandler _hardwareAssignmentHandler;
        private readonly IDeviceConnectionHandler _deviceConnectionHandler;

        public KeyAssignmentConfigurator(ICommandChannelWriter<DeviceProfileChange> channel,
            IReadOnlyProfileRepository profileRepository, ILogger<KeyAssignmentConfigurator> logger,
            IHardwareAssignmentHandler hardwareAssignmentHandler, IDeviceConnectionHandler deviceConnectionHandler)
        {
            _channel = channel;
            _profileRepository = profileRepository;
            _logger = logger;
            _hardwareAssignmentHandler = hardwareAssignmentHandler;
            _deviceConnectionHandler = deviceConnectionHandler;
        }

        public async Task SetAssignment(string pid, FunctionAssignment functionAssignment)
        {
            var metadata = await _deviceConnectionHandler.GetMetadataForDevicePid(pid);

            if (!metadata.Resource.Capabilities.Contains("RequiresSoftwareAssignments"))
            {
                await _hardwareAssignmentHandler.SetAssignment(pid, functionAssignment);
            }

            if (metadata.Resource.Capabilities.Contains("SoftwareProfiles"))
            {
                // The update is wrapped as a callback on the profile and written to the channel
                // instead of being applied here. If the profile has no assignment configuration,
                // the callback throws rather than creating one.
                var change = new DeviceProfileChange(pid, p =>
                {
                    if (p.AssignmentConfiguration == null)
                    {
                        throw new InvalidOperationException(
                            $"Profile for device {pid} has no valid AssignmentConfiguration instance");
                    }

                    p.AssignmentConfiguration.UpdateAssignment(functionAssignment);
                });

                await _channel.WriteAsync(change);
            }    
        }

        public async Task<IEnumerable<FunctionAssignment>> GetKeyAssignments(string pid)
        {
            var metadata = await _deviceConnectionHandler.GetMetadataForDevicePid(pid);
            if (!metadata.Resource.Capabilities.Contains("RequiresSoftwareAssignments"))
            {
                return await _hardwareAssignmentHandler.GetKeyAssignments(pid);
            }
            else
            {
                var profile = await _profileRepository.GetActiveDeviceProfile(pid);

                if (profile.AssignmentConfiguration == null)
                {
                    // For pid "3a3b", a missing or empty assignment set is replaced by a default
                    // that is also written back through SetAssignment.
                    if (pid == "3a3b")
                    {
                        return await CreateAndGetSynProDefault();
                    }

                    return new List<FunctionAssignment>();
                }

                // Select is lazy, so Count() below and the caller's enumeration each walk the
                // dictionary again.
                var retVal = profile.AssignmentConfiguration.FunctionAssignments.Select(x => x.Value);

                if (retVal.Count() == 0 && pid == "3a3b")
                {
                    return await CreateAndGetSynProDefault();
                }

                return retVal;
            }        
        }

        private async Task<IEnumerable<FunctionAssignment>> CreateAndGetSynProDefault()
        {
            // The default puts the mic-monitoring software function on button 0 of the normal
            // layer, with no extra argument.
            var micMonitorDefaultAssignment = new FunctionAssignment(0, ButtonLayers.Normal, new AssignmentFunction(
                KeyAssignmentHelper.CreateKeyCodeSequence((byte) 11, (byte) SoftwareFunctionType.MicMonitoring), null));

            // Going through SetAssignment applies the usual capability checks, so the default
            // reaches the hardware, the profile, or both, as the device's flags dictate.
            await SetAssignment("3a3b", micMonitorDefaultAssignment);

            return new List<FunctionAssignment>
            {
                micMonitorDefaultAssignment
            };
        }
    }
}
