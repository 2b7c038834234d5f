/*
 * Drains a command channel by awaiting a handler for each item in arrival order, until the channel
 * completes or the token cancels.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Messaging.Channels
{
    public static class ChannelExtensions
    {
        public static async Task ReadFromChannelAndHandle<T>(this ICommandChannelReader<T> channel,
            Func<T, Task> handleChannelItemDelegate,
            CancellationToken cancellationToken)
        {
            while (await channel.WaitToReadAsync(cancellationToken))
            {
                await foreach (var command in channel.ReadAllAsync(cancellationToken))
                {
                    // The handler is awaited before the next item is read, and any exception it
                    // throws ends the loop.
                    await handleChannelItemDelegate(command);
                }
            }
        }
    }
}
