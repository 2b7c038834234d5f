using MediatR.Pipeline;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.DeviceMetadata
{
    /// <summary>
    /// Runs before batch lookups and drops every PID not on the list, so unlisted devices are never
    /// looked up in a batch.
    /// </summary>
    public class MetadataResourceRequestFilteringPreProcessor : IRequestPreProcessor<DeviceMetadataResourcesRequest>
    {
        private readonly List<string> _allowList;

        public MetadataResourceRequestFilteringPreProcessor()
        {
            _allowList = new List<string>()
            {
                // This list should be updated whenever actual catalogue resource was added or updated as we rely on _catalogueStorage to contain all up-to-date resources.

                // Linux kernel PID support
                "2de1",
                "2de6",

                // HID PID support
                "2d5f",

                // Aimo <-> legacy Corsair lighting translation
                "2c88",
                "2c8e",
                "2c92",

                // General device PID support
                "30f7",
                "3a3a",
                "3a3b",
                "3a3c",
            };
        }

        /// <remarks>
        /// To assure partial successful responses, just filter request. If all PIDs are not known, then result will be
        /// empty.
        /// </remarks>
        public Task Process(DeviceMetadataResourcesRequest request, CancellationToken cancellationToken)
        {
            // Exact, case-sensitive match against lower-case entries, so "2DE1" is dropped;
            // Intersect also removes duplicate PIDs, so each returns one result.
            request.RequestedPids = request.RequestedPids.Intersect(_allowList);

            return Task.CompletedTask;
        }
    }
}
