using Altevex.SharedCore.Entities.KeyAssignment;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.KeyAssignment.Abstractions
{
    /// <summary>
    /// Writes and reads key assignments straight in the device's firmware.
    /// </summary>
    public interface IHardwareAssignmentHandler
    {
        /// <summary>
        /// Applies a single function assignment to the firmware of the device identified by pid.
        /// </summary>
        Task SetAssignment(string pid, FunctionAssignment functionAssignment);

        Task<IEnumerable<FunctionAssignment>> GetKeyAssignments(string pid);
    }
}
