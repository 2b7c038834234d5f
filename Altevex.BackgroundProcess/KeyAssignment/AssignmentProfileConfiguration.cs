/*
 * Holds one profile's button assignments keyed by button id and layer. It can be built from a
 * dictionary or from a sequence of assignments. UpdateAssignment adds or replaces the entry for
 * the assignment's own button and layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.BackgroundProcess.KeyAssignment
{
    public class AssignmentProfileConfiguration
    {
        public static AssignmentProfileConfiguration NotFound = new AssignmentProfileConfiguration(
            new Dictionary<AssignmentLookupKey, FunctionAssignment>());

        private readonly Dictionary<AssignmentLookupKey, FunctionAssignment> _functionAssignments;

        public AssignmentProfileConfiguration(Dictionary<AssignmentLookupKey, FunctionAssignment> functionAssignments)
        {
            // The caller's dictionary is kept by reference, so later changes the caller makes to
            // it show through FunctionAssignments and UpdateAssignment.
            _functionAssignments = functionAssignments;
        }

        public IReadOnlyDictionary<AssignmentLookupKey, FunctionAssignment> FunctionAssignments => _functionAssignments;

        public void UpdateAssignment(FunctionAssignment newAssignment)
        {
            _functionAssignments[(newAssignment.ButtonId, (ButtonLayers) newAssignment.Layer)] = newAssignment;
        }

        public static AssignmentProfileConfiguration FromFunctionAssignments(
            IEnumerable<FunctionAssignment> functionAssignments)
        {
            if (functionAssignments == null)
            {
                throw new ArgumentNullException(nameof(functionAssignments), "Function assignments list cannot be null");
            }

            // ToDictionary throws if two assignments share the same button and layer.
            // UpdateAssignment instead silently overwrites the existing entry.
            var dict = functionAssignments.ToDictionary(x => (AssignmentLookupKey) (x.ButtonId, (ButtonLayers) x.Layer),
                x => x);

            return new AssignmentProfileConfiguration(dict);
        }
    }
}
