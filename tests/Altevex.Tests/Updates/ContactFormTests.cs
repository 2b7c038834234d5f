/*
 * Submits the contact form three times: a valid message to StandInServers, one with a malformed
 * email, and one to a listener that never answers. The server's record of kept messages must show
 * that only the valid message was stored. The refusal must carry the server's reason, and the
 * unanswered submission must end in a message pointing to support mail.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Altevex.AltevexApplication.Abstractions;
using Xunit;

namespace Altevex.Tests.Updates
{
    [Collection(UpdateTestsCollection.Name)]
    public class ContactFormTests
    {
        [Fact]
        public async Task A_message_is_sent_an_incomplete_one_refused_with_the_servers_reason_and_a_silent_server_gives_the_support_mail_hint()
        {
            await using var servers = await StandInServers.Start();
            using var host = UpdateHost.Build(servers.BaseUri);
            // Accepts the connection and never answers.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint to
            // build the address.
            silent.Start();
            var silentAddress = new Uri($"http://127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}/");
            // The app sets no timeout of its own for this client (the HTTP default is 100 s).
            using var silentHost = UpdateHost.Build(silentAddress, services => services.AddHttpClient(nameof(IContactFormSubmissionClient))
                .ConfigureHttpClient(client => client.Timeout = TimeSpan.FromMilliseconds(500)));
            // This client belongs to the normal host and goes to StandInServers.
            var contactForm = host.Services.GetRequiredService<IContactFormSubmissionClient>();

            var sent = await contactForm.Submit("Ann", "ann@example.org", "Lights", "They blink.");
            // The address lacks an @, which the server refuses.
            var refused = await contactForm.Submit("Ann", "ann.example.org", "Lights", "They blink.");
            var unanswered = await silentHost.Services.GetRequiredService<IContactFormSubmissionClient>().Submit("Ann", "ann@example.org", "Lights", "They blink.");
            // Stopped only after the unanswered submission has timed out.
            silent.Stop();
            using var http = new HttpClient();
            // StandInServers exposes what it kept for this form at this path.
            var kept = await http.GetStringAsync(new Uri(servers.BaseUri, "device/altevex/email/contact/en"));

            Assert.True(sent.Success);
            Assert.Equal("Message sent.", sent.Message);
            Assert.Contains("\"email\":\"ann@example.org\"", kept);
            Assert.DoesNotContain("ann.example.org", kept);
            Assert.False(refused.Success);
            Assert.Equal("Please enter a valid email address.", refused.Message);
            Assert.False(unanswered.Success);
            Assert.Contains("please send an email to support@", unanswered.Message);
        }
    }
}
