using System.Globalization;

namespace Altevex.SharedCore.Entities
{
    /// <summary>
    /// Converts USB product ids between the four-digit hex text used in metadata and by the
    /// services ("3a3b") and the int the firmware calls take (0x3A3B).
    /// </summary>
    public static class PidConverter
    {
        /// <summary>
        /// Reads the text as hex, so "3a3b" and "3A3B" both give 0x3A3B. Text that is not hex
        /// throws FormatException.
        /// </summary>
        public static int PidStringToInt(string pid)
        {
            return int.Parse(pid, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the id as four hex digits, lowercase unless asked otherwise, so 0x3A3B gives
        /// "3a3b" and 0x4DA gives "04da".
        /// </summary>
        public static string PidIntToString(int pid, bool lowerCase = true)
        {
            return pid.ToString(lowerCase ? "x4" : "X4", CultureInfo.InvariantCulture);
        }
    }
}
