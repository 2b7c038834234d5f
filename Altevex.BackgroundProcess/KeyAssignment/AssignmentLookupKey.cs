/*
 * Identifies a button assignment by a button id and a layer, both kept as ints. The key converts
 * to and from tuples and to and from the "(a, b)" text that ToString produces, so a key written
 * out as text can be turned back into a key.
 */
using System;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.BackgroundProcess.KeyAssignment
{
    public struct AssignmentLookupKey
    {
        public AssignmentLookupKey(int buttonId, ButtonLayers layer)
        {
            ButtonId = buttonId;
            Layer = (int) layer;
        }

        public int ButtonId { get; }
        public int Layer { get; }

        public static implicit operator (int buttonId, int layer)(AssignmentLookupKey k)
        {
            return (k.ButtonId, k.Layer);
        }

        public static implicit operator AssignmentLookupKey((int buttonId, ButtonLayers layer) v)
        {
            return new AssignmentLookupKey(v.buttonId, v.layer);
        }

        public static implicit operator AssignmentLookupKey(string serialized)
        {
            return ConvertStringToLookup(serialized);
        }

        public override string ToString()
        {
            return $"({ButtonId}, {Layer})";
        }

        private static AssignmentLookupKey ConvertStringToLookup(string serialized)
        {
            // Trim removes every leading '(' and trailing ')' before the split on comma-space, so
            // "(3, 1)" gives the tokens "3" and "1". A string with no space after the comma yields
            // one token and is rejected, and non-numeric tokens make Convert.ToInt32 throw.
            var tokens = serialized.Trim('(').Trim(')').Split(", ");
            if (tokens.Length != 2)
            {
                throw new ArgumentException("Value '" + serialized +
                                            "' had an unexpected format, expected '(v1, v2)' integer tuple");
            }

            int buttonId = Convert.ToInt32(tokens[0]);
            int layer = Convert.ToInt32(tokens[1]);

            return (buttonId, (ButtonLayers)layer);
        }
    }
}
