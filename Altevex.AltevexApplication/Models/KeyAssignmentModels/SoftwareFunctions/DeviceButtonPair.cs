/*
 * Immutable pair of a device pid and a button number. Equality and hashing both use the two
 * values, so equal pairs match as dictionary or set keys.
 */
using System;

namespace Altevex.AltevexApplication.Models.KeyAssignmentModels.SoftwareFunctions
{
    public class DeviceButtonPair
    {
        public DeviceButtonPair(int pid, int button)
        {
            Pid = pid;
            Button = button;
        }

        public int Pid { get; }

        public int Button { get; }

        public override bool Equals(object obj)
        {
            return obj is DeviceButtonPair pair &&
                   Pid == pair.Pid &&
                   Button == pair.Button;
        }

        /// <summary>
        /// Combines the same two fields that Equals compares, so equal pairs always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Pid, Button);
        }
    }
}
