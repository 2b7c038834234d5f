/*
 * Downloads the resource at a Uri, can be cancelled through a token, and returns a string result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.DeviceMetadata.DeviceUpdates
{
	public interface IContentDeliveryClient
	{
		Task<string> HandleDownloadRequest(Uri resourceUri, CancellationToken token);
	}
}
