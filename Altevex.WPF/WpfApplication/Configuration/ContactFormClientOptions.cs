/*
 * Holds the base address and authorization value for the contact form client, with no defaults.
 */
namespace Altevex.WPF.WpfApplication.Configuration
{
    internal class ContactFormClientOptions
    {
        public string BaseAddress { get; set; }
        public string ClientAuthorization { get; set; }
    }
}
