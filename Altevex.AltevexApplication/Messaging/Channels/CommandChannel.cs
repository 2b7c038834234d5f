/*
 * Wraps one unbounded System.Threading.Channels channel behind separate writer and reader
 * interfaces, so the same instance can be given to producers as a writer and to consumers as a
 * reader of the same command type.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.Messaging.Channels
{
    public class CommandChannel<T> : ICommandChannelWriter<T>, ICommandChannelReader<T>

    {
        private readonly Channel<T> _channel;
        public CommandChannel()
        {
            // Unbounded means writes never wait for capacity; queued commands are limited only by
            // memory.
            _channel = Channel.CreateUnbounded<T>();
        }

        public async Task WriteAsync(T command, CancellationToken cancellationToken = default)
        {
            await _channel.Writer.WriteAsync(command, cancellationToken).ConfigureAwait(false);
        }
        public async ValueTask<bool> WaitToReadAsync(CancellationToken cancellationToken)
        {
            return await _channel.Reader.WaitToReadAsync(cancellationToken).ConfigureAwait(false);
        }
        public IAsyncEnumerable<T> ReadAllAsync(CancellationToken cancellationToken)
        {
            return _channel.Reader.ReadAllAsync(cancellationToken);
        }
    }
}
