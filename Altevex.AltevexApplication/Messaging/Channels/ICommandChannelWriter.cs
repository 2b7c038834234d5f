/*
 * Write side of a typed command channel; the cancellation token is optional.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.Messaging.Channels
{
	public interface ICommandChannelWriter<T>
	{
		Task WriteAsync(T command, CancellationToken cancellationToken = default);
	}
}
