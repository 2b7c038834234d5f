/*
 * Holds one layer's assignments in an int-keyed dictionary; the caller's dictionary is stored by
 * reference, so later edits to it show through.
 */
using System.Collections.Generic;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models
{
    public class AssignmentLayer
    {
        public AssignmentLayer(Dictionary<int, IKeyAssignment> assignments)
        {
            KeyAssignments = assignments;
        }
        
        public Dictionary<int, IKeyAssignment> KeyAssignments { get; }
    }
}
