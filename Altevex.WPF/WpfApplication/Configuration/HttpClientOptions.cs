/*
 * Holds the HTTP client settings, a validity check on two of them, and a fixed fallback set.
 */
namespace Altevex.WPF.WpfApplication.Configuration
{
    internal class HttpClientOptions
    {
        public string BaseAddress { get; set; }
        public int TimeoutMs { get; set; }
        public string ClientApiKey { get; set; }
        public int ContentDeliveryHttpTimeoutMs { get; set; }

        /// <summary>
        /// Only BaseAddress and TimeoutMs are checked. For example, TimeoutMs = 0 gives false,
        /// while a negative timeout or a missing ClientApiKey still gives true.
        /// </summary>
        public bool IsValidConfiguration => !string.IsNullOrWhiteSpace(BaseAddress) && TimeoutMs != default;

        /// <summary>
        /// This set passes IsValidConfiguration. ClientApiKey stays null and
        /// ContentDeliveryHttpTimeoutMs stays 0.
        /// </summary>
        internal static readonly HttpClientOptions FallbackOptions
            = new HttpClientOptions
            {
                BaseAddress = "http://localhost",
                TimeoutMs = 50
            };
    }
}
