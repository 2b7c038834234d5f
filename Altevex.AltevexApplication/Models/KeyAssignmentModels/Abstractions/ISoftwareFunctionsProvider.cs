/*
 * Asynchronously stores software functions keyed by pid and button; a lookup may return null, and
 * removal returns a success flag.
 */
using System.Threading.Tasks;
using Altevex.AltevexApplication.Models.KeyAssignmentModels.SoftwareFunctions;

namespace Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;

public interface ISoftwareFunctionsProvider
{
    Task<SoftwareFunction?> GetSoftwareFunction(int pid, int button);
    Task AddSoftwareFunction(int pid, int button, SoftwareFunction function);
    Task<bool> TryRemoveSoftwareFunction(int pid, int button);
}
