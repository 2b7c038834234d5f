/*
 * Read side of a typed command channel: wait until an item can be read, or stream the items as
 * they arrive, with both calls taking a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.Messaging.Channels
{
	public interface ICommandChannelReader<T>
	{
		ValueTask<bool> WaitToReadAsync(CancellationToken cancellationToken);
		IAsyncEnumerable<T> ReadAllAsync(CancellationToken cancellationToken);
	}
}
