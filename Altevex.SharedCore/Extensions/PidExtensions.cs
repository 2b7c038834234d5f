using Altevex.SharedCore.Entities;

namespace Altevex.SharedCore.Extensions
{
    /// <summary>
    /// PidConverter as extension methods on the text and int forms of a product id.
    /// </summary>
    public static class PidExtensions
    {
        public static int PidStringToInt(this string pid)
        {
            return PidConverter.PidStringToInt(pid);
        }

        /// <summary>
        /// Lowercase four-digit hex, e.g. 0x3A3B gives "3a3b".
        /// </summary>
        public static string PidIntToString(this int pid)
        {
            return PidConverter.PidIntToString(pid, true);
        }
    }
}
