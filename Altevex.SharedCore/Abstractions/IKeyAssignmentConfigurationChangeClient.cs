/*
 * Contract that stores one FunctionAssignment for a device PID string and reads back all
 * assignments for it.
 */
using Altevex.SharedCore.Entities.KeyAssignment;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    public interface IKeyAssignmentConfigurationChangeClient
    {
        Task<bool> Set(string pid, FunctionAssignment assignment);

        Task<IEnumerable<FunctionAssignment>> Get(string pid);
    }
}
