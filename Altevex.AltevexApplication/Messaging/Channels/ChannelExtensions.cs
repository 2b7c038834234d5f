/*
 * Drains a command channel, awaiting the handler for each item before reading the next, so items
 * are processed one at a time in channel order.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.Messaging.Channels
{
    public static class ChannelExtensions
    {
        public static async Task ReadFromChannelAndHandle<T>(this ICommandChannelReader<T> channel, Func<T, Task> handleChannelItemDelegate, CancellationToken cancellationToken)
        {
            // The outer loop ends when WaitToReadAsync returns false. Cancellation throws rather
            // than returning, and an exception from the handler also stops the loop.
            while (await channel.WaitToReadAsync(cancellationToken))
            {
                await foreach (var item in channel.ReadAllAsync(cancellationToken))
                {
                    await handleChannelItemDelegate.Invoke(item);
                }
            }
        }
    }
}
