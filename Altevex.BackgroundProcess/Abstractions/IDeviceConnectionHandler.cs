/*
 * Declares the service that supplies firmware communication objects and metadata for devices keyed
 * by a PID string. It has an asynchronous Start and a synchronous Stop, can switch communication
 * for one PID on or off, and can reset those states. Both firmware lookups take optional metadata,
 * which defaults to null.
 */
using System.Threading.Tasks;
using Altevex.BackgroundProcess.Metadata;
using Altevex.SharedCore;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.BackgroundProcess.Abstractions
{
    public interface IDeviceConnectionHandler
    {
        Task<IFirmwareCommunication> GetFirmwareCommunicationForDevicePid(string devicePid, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata = null);
        Task<GenericResourceResultContainer<BackgroundServiceMetadataDto>> GetMetadataForDevicePid(string devicePid);
        Task<BackgroundServiceMetadataDto> GetDeviceMetadata(string devicePid);
        Task Start();
        void Stop();
        Task UpdateDeviceMetadata(GenericResourceResultContainer<BackgroundServiceMetadataDto> newMetadata);
        Task<bool> ChangeCommunicationActiveState(string pid, bool activeState);
        void ResetCommunicationActiveState();
        Task<IFirmwareCommunication> GetFirmwareCommunicationForFirmwareVersionOnly(string pid, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata = null);
    }
}
