using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Altevex.SharedCore.Abstractions;

namespace Altevex.SharedCore.Utils
{
    /// <summary>
    /// Reads and writes one message per line: a message is its UTF-8 text followed by a line feed
    /// ("\n"). The messages are single-line JSON, so the text itself holds no line feed. A
    /// message is written with a single write, and reading takes the stream byte by byte up to
    /// the line feed, so nothing of the next message is consumed.
    /// </summary>
    public class PipeStreamReaderWriter : IPipeStreamReaderWriter
    {
        private const byte MessageEnd = (byte)'\n';

        /// <summary>
        /// Returns the next message without its line feed. When the other side closes the
        /// stream, returns what was read so far (an empty string if nothing).
        /// </summary>
        public async Task<string> ReadFromStream(Stream pipeStream, CancellationToken cancellationToken)
        {
            var message = new List<byte>();
            var buffer = new byte[1];

            while (true)
            {
                var read = await pipeStream.ReadAsync(buffer, 0, 1, cancellationToken).ConfigureAwait(false);
                if (read == 0 || buffer[0] == MessageEnd)
                {
                    break;
                }

                message.Add(buffer[0]);
            }

            return Encoding.UTF8.GetString(message.ToArray());
        }

        public async Task WriteToStream(Stream pipeStream, string message)
        {
            var bytes = Encoding.UTF8.GetBytes(message + "\n");
            await pipeStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
            await pipeStream.FlushAsync().ConfigureAwait(false);
        }
    }
}
