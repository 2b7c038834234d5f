/*
 * The write side of a typed command channel, where producers post commands asynchronously and
 * cancellation is optional.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Messaging.Channels;

public interface ICommandChannelWriter<T>
{
    Task WriteAsync(T command, CancellationToken cancellationToken = default);
}
