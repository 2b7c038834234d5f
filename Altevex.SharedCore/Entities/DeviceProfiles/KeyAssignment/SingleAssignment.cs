/*
 * Describes one key assignment: key number, layer, assignment type and an optional software
 * function.
 */
using Altevex.SharedCore.Entities.KeyAssignment;
using System;

namespace Altevex.SharedCore.Entities.DeviceProfiles.KeyAssignment
{
    public class SingleAssignment
    {
        public SingleAssignment(int keyNo, int layer,  KeyAssignmentType type, SoftwareFunctionConfiguration softwareFunction)
        {
            KeyNo = keyNo;
            Layer = layer;
            Type = type;
            SoftwareFunction = softwareFunction;
        }

        public int KeyNo { get; set; }
        public int Layer { get; set; }
        public KeyAssignmentType Type { get; set; }

        /// <summary>
        /// Declared nullable and settable, so readers should handle null here even though the
        /// constructor takes a value.
        /// </summary>
        public SoftwareFunctionConfiguration? SoftwareFunction { get; set; }
    }
}
