/*
 * Packs a group byte into the top byte and a function byte below it, e.g. 11 and 130 give
 * 0x0B820000.
 */
using Altevex.SharedCore.Abstractions;

namespace Altevex.SharedCore.Entities
{
    public static class KeyAssignmentHelper
    {
        public static int CreateKeyCodeSequence(byte group, byte function)
        {
            return (group << 24) | (function << 16) | (0 << 8) | 0;
        }
    }
}
