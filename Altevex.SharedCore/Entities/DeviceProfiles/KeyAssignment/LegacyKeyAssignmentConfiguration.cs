/*
 * Wraps the key assignments of a legacy configuration. NotFound is one shared static instance
 * holding an empty list, and that field can be reassigned.
 */
using System.Collections.Generic;

namespace Altevex.SharedCore.Entities.DeviceProfiles.KeyAssignment
{
    public class LegacyKeyAssignmentConfiguration
    {
        public LegacyKeyAssignmentConfiguration(IEnumerable<SingleAssignment> keyAssignments)
        {
            KeyAssignments = keyAssignments;
        }

        public IEnumerable<SingleAssignment> KeyAssignments { get; set; }

        public static LegacyKeyAssignmentConfiguration NotFound = new LegacyKeyAssignmentConfiguration(new List<SingleAssignment>());
    }
}
