/*
 * Declares the contract for loading device metadata, each item paired with a resource path, as an
 * asynchronous sequence.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.Abstractions
{
    public interface IDeviceResourceAccessor
    {
        Task<IEnumerable<SharedCore.Entities.GenericResourceResultContainer<Altevex.BackgroundProcess.Metadata.BackgroundServiceMetadataDto>>> ReadDeviceResourceWithAssetsPath();
    }
}
