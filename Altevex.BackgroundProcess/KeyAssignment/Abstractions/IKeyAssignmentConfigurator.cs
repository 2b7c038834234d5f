/*
 * Contract for assigning a function to a key on the device with a given PID, and for reading back
 * all of that device's assignments.
 */
using Altevex.SharedCore.Entities.KeyAssignment;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.KeyAssignment.Abstractions
{
    public interface IKeyAssignmentConfigurator
    {
        Task SetAssignment(string pid, FunctionAssignment functionAssignment);

        Task<IEnumerable<FunctionAssignment>> GetKeyAssignments(string pid);
    }
}
