/*
 * Wraps an unbounded System.Threading.Channels channel, so that one object serves as both the
 * writer and the reader interface for commands of type T.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Messaging.Channels
{
    public class CommandChannel<T> : ICommandChannelWriter<T>, ICommandChannelReader<T>
    {
        private readonly Channel<T> _channel;

        public CommandChannel()
        {
            // Because the channel is unbounded, writes never wait for space, and items are held in
            // memory until they are read.
            _channel = Channel.CreateUnbounded<T>();
        }

        public async Task WriteAsync(T command, CancellationToken cancellationToken = default)
        {
            await _channel.Writer.WriteAsync(command, cancellationToken).ConfigureAwait(false);
        }

        public async ValueTask<bool> WaitToReadAsync(CancellationToken cancellationToken)
        {
            // Returns false once the writer is completed and no items remain, which ends the outer
            // read loop in ChannelExtensions.
            return await _channel.Reader.WaitToReadAsync(cancellationToken).ConfigureAwait(false);
        }

        public IAsyncEnumerable<T> ReadAllAsync(CancellationToken cancellationToken)
        {
            return _channel.Reader.ReadAllAsync(cancellationToken);
        }
    }
}
