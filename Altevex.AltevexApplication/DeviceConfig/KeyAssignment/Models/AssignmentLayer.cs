/*
 * Wraps a map of key number to assignment for one layer. It also provides two shared NoAssignment
 * instances, told apart only by reference, for keys not assigned and keys not available.
 */
using System.Collections.Generic;
using Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;

namespace Altevex.AltevexApplication.DeviceConfig.KeyAssignment.Models
{
    public class AssignmentLayer
    {
        public AssignmentLayer(Dictionary<int, IKeyAssignment> assignments)
        {
            KeyAssignments = assignments;
        }

        public Dictionary<int, IKeyAssignment> KeyAssignments { get; }
    }

    public static class SpecialAssignments
    {
        public static readonly NoAssignment KeyNotAssigned = new NoAssignment();
        public static readonly NoAssignment KeyNotAvailable = new NoAssignment();
    }
}
