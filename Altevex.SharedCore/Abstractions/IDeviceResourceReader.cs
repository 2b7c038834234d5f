using Altevex.SharedCore.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// This interface is supposed to provide base for PidCommunication config reader 
    /// based pon information from Registry provided by Software
    /// </summary>
    /// <typeparam name="T">Desired return type</typeparam>
    public interface IDeviceResourceReader<T>
    {
        /// <summary>
        /// Each container wraps one resource of type T read for a known device.
        /// </summary>
        Task<IEnumerable<GenericResourceResultContainer<T>>> ReadKnownDeviceResources();
    }
}
