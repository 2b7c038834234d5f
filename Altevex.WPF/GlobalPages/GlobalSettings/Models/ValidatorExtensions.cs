using System.Text.RegularExpressions;

namespace Altevex.WPF.GlobalPages.GlobalSettings.Models
{
    public static class ValidatorExtensions
    {
        /// <summary>
        /// This string extension method checks a string if it is a valid email address.
        /// </summary>
        /// <param name="data">
        /// The string to be checked for emailness.
        /// </param>
        /// <returns>
        /// A boolean value which tells if the string is a valid email address.
        /// </returns>
        public static bool IsValidEmailAddress(this string data)
        {
            // Null, empty or whitespace input returns false before the regex runs.
            if (string.IsNullOrWhiteSpace(data))
                return false;

            Regex regex = new Regex(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,20}$");

            return regex.IsMatch(data);
        }

        /// <summary>
        /// This string extension method checks a string if it is a valid email address.
        /// </summary>
        /// <param name="data">
        /// The string to be checked for emailness.
        /// </param>
        /// <param name="message">
        /// Error message 
        /// </param>
        /// <returns>
        /// A boolean value which tells if the string is a valid email address.
        /// </returns>
        public static bool IsValidEmailAddress(this string data, out string message)
        {
            bool result = IsValidEmailAddress(data);

            // The message is null on success, so callers can test it for null.
            message = result ? null : "Invalid email address";

            return result;
        }

        /// <summary>
        /// This string extension method checks that a string is not empty or whitespace.
        /// </summary>
        /// <param name="data">
        /// The string to be checked.
        /// </param>
        /// <param name="message">
        /// Error message 
        /// </param>
        /// <returns>
        /// A boolean value which tells if the string has content.
        /// </returns>
        public static bool IsValidRequired(this string data, out string message)
        {
            // Null, empty and whitespace-only input all fail.
            bool result = !string.IsNullOrWhiteSpace(data);

            message = result ? null : "Required. Can not be empty!";

            return result;
        }
    }
}
