/*
 * Wraps a sequence of function assignments, the form the change client stores; the sequence is
 * kept by reference, neither copied nor enumerated here.
 */
using System.Collections.Generic;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models
{
    public class DeviceKeyAssignments
    {
        public DeviceKeyAssignments(IEnumerable<FunctionAssignment> assignments)
        {
            Assignments = assignments;
        }
        
        public IEnumerable<FunctionAssignment> Assignments { get; }
    }
}
