/*
 * Looks up headset data in device metadata by PID, matching either the main or the dongle PID.
 * Every call goes through ReadResourceForPid, which asks the reader for all metadata again.
 */
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.Serialization;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.Metadata
{
    public class HeadsetInitialzationParamProvider : IHeadsetInitializationParamProvider
    {
        private readonly IDeviceResourceReader<BackgroundServiceMetadataDto> _deviceResourceReader;

        public HeadsetInitialzationParamProvider(IDeviceResourceReader<BackgroundServiceMetadataDto>  deviceResourceReader)
        {
            _deviceResourceReader = deviceResourceReader;
        }
        public async Task<DeviceName> GetDeviceName(string pid)
        {
            var resourceMetadata = await ReadResourceForPid(pid);
            return resourceMetadata.Resource.DeviceName;
        }

        public async Task<(int, int)> GetIPartIds(string pid)
        {
            var resourceMetadata = await ReadResourceForPid(pid);
            if(resourceMetadata.Resource.HeadsetCapabilities == null)
            {
                // A device with no headset capabilities gives (-1, -1) instead of part ids.
                return (-1, -1);
            }

            // The tuple is the side-tone volume part id first, then the side-tone mute part id.
            return (resourceMetadata.Resource.HeadsetCapabilities.SideToneVolumePartId, resourceMetadata.Resource.HeadsetCapabilities.SideToneMutePartId);
        }

        private async Task<GenericResourceResultContainer<BackgroundServiceMetadataDto>> ReadResourceForPid(string pid)
        {
            var deviceResources = await _deviceResourceReader.ReadKnownDeviceResources();
            // SingleOrDefault throws InvalidOperationException if more than one resource matches
            // the PID, for example when one's main PID equals another's dongle PID. No match
            // throws ArgumentException below.
            var match = deviceResources.SingleOrDefault(x => x.Resource.MainPid == pid || x.Resource.DonglePid == pid);
            if(match == null)
            {
                throw new ArgumentException($"No metadata for {pid} could be found");
            }
            return match;
        }
    }
}
