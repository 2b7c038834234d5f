using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// Stores negotiated port for port negotiation between Hub and InternalService
    /// </summary>
    public interface IPortNegotiationWriter
    {
        /// <summary>
        /// Method that stores negotiated port to registry
        /// </summary>
        /// <param name="port">Available port</param>
        /// <returns></returns>
        Task StoreNegotiatedPort(ushort port);
    }
}
