/*
 * Contract for reading, adding and removing the SoftwareFunction assigned to a pid and a button
 * number.
 */
using Altevex.SharedCore.Entities;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    public interface ISoftwareFunctionsProvider
    {
        Task<SoftwareFunction> GetSoftwareFunction(int pid, int button);

        Task AddSoftwareFunction(int pid, int button, SoftwareFunction function);

        Task<bool> TryRemoveSoftwareFunction(int pid, int button);
    }
}
