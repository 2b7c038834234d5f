using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// This abstraction represents tool for reading/writing to streams
    /// In this case it mostly named pipes but it should work on any stream
    /// </summary>
    public interface IPipeStreamReaderWriter
    {
        /// <summary>
        /// This method will read a message from a stream (named pipe in our case)
        /// It will use cancellation token provided to handle async workflow to cancel the read process if anything wrong happens 
        /// </summary>
        /// <param name="pipeStream"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>Returns a message of type string</returns>
        Task<string> ReadFromStream(Stream pipeStream, CancellationToken cancellationToken);

        /// <summary>
        /// This method will write to a stream (named pipe in our case)
        /// </summary>
        /// <param name="pipeStream">A reference to correct strea instance</param>
        /// <param name="message">message of type string</param>
        /// <returns></returns>
        Task WriteToStream(Stream pipeStream, string message);
    }
}
