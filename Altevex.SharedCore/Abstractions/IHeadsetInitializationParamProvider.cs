using Altevex.SharedCore.Entities.Serialization;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// Extracts dictionary information based on specific PID
    /// through the internal interfaces it uses to call the raw registry provider
    /// Those will provide the strongly typed information that <see cref="IHeadsetsAudioConfigurationProvider2"/>
    /// requires for it's internal functionality
    /// </summary>
    public interface IHeadsetInitializationParamProvider
    {
        /// <summary>
        /// Both lookups take a product ID as a string.
        /// </summary>
        Task<DeviceName> GetDeviceName(string pid);
        /// <summary>
        /// Returns the volume and mute part IDs that IAudioCommunication.Initialize takes as its
        /// last two arguments.
        /// </summary>
        Task<(int, int)> GetIPartIds(string pid);
    }
}
