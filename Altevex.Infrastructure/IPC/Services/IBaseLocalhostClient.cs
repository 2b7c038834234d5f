using System.Net.Http;
using System.Threading.Tasks;

namespace Altevex.Infrastructure.IPC.Services
{
    /// <summary>
    ///     Interface for sending requests to the local hardware manager.
    /// </summary>
    public interface IBaseLocalhostClient
    {
        /// <summary>
        ///     Sends a GET request.
        /// </summary>
        /// <returns>Taks of type <see cref="HttpResponseMessage" />.</returns>
        Task<HttpResponseMessage> GetAsync(string relativePath);
    }
}
