/*
 * Contract for storing, reading and removing a SoftwareFunction, each keyed by a pid and a button
 * number.
 */
using Altevex.SharedCore.Entities;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    public interface ISoftwareFunctionStorageProvider
    {
        Task<SoftwareFunction> GetSoftwareFunction(int pid, int buttonNr);
        Task StoreSoftwareFunction(int pid, int buttonNr, SoftwareFunction softwareFunction);
        Task<bool> TryRemoveSoftwareFunction(int pid, int buttonNr);
    }
}
