using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// Gets port negotiated between Hub and InternalService
    /// </summary>
    public interface IPortNegotiationReader
    {
        /// <summary>
        /// Gets port negotiated between Hub and InternalService
        /// </summary>
        /// <returns></returns>
        Task<ushort> GetNegotiatedPort();
    }
}
