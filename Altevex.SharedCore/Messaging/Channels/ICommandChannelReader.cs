/*
 * The read side of a typed command channel, paired with ICommandChannelWriter: consumers either
 * wait for an item or stream all items, each cancellable by token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Messaging.Channels;

public interface ICommandChannelReader<T>
{
    ValueTask<bool> WaitToReadAsync(CancellationToken cancellationToken);
    IAsyncEnumerable<T> ReadAllAsync(CancellationToken cancellationToken);
}
