using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Altevex.AltevexApplication.Abstractions;
using Altevex.Infrastructure.Http;
using Xunit;

namespace Altevex.Tests.Updates
{
    [Collection(UpdateTestsCollection.Name)]
    public class ContactFormTests
    {
        [Fact]
        public async Task A_complete_message_is_sent_and_kept_by_the_server()
        {
            await using var servers = await StandInServers.Start();
            await using var provider = UpdateComposition.Build(servers.BaseUri);

            var result = await provider.GetRequiredService<IContactFormSubmissionClient>().Submit("Ann", "ann@example.org", "Lights", "They blink.");
            using var http = new HttpClient();
            var kept = await http.GetStringAsync(new Uri(servers.BaseUri, "device/altevex/email/contact/en"));

            Assert.True(result.Success);
            Assert.Equal("Message sent.", result.Message);
            Assert.Contains("\"email\":\"ann@example.org\"", kept);
        }

        [Theory]
        [InlineData("", "ann@example.org", "Lights", "They blink.", "Please enter your name.")]
        [InlineData("Ann", "", "Lights", "They blink.", "Please enter your email address.")]
        [InlineData("Ann", "ann.example.org", "Lights", "They blink.", "Please enter a valid email address.")]
        [InlineData("Ann", "ann@example.org", " ", "They blink.", "Please enter a subject.")]
        [InlineData("Ann", "ann@example.org", "Lights", "", "Please enter a message.")]
        public async Task An_incomplete_message_is_refused_with_the_servers_reason(string name, string email, string title, string text, string reason)
        {
            await using var servers = await StandInServers.Start();
            await using var provider = UpdateComposition.Build(servers.BaseUri);

            var result = await provider.GetRequiredService<IContactFormSubmissionClient>().Submit(name, email, title, text);

            Assert.False(result.Success);
            Assert.Equal(reason, result.Message);
        }

        [Fact]
        public async Task A_server_that_does_not_answer_in_time_gives_the_support_mail_hint()
        {
            // Accepts the connection and never answers.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                var client = new HttpClient
                {
                    BaseAddress = new Uri($"http://127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}/"),
                    Timeout = TimeSpan.FromMilliseconds(500)
                };

                var result = await new FormSubmissionHttpClient(client, NullLogger<FormSubmissionHttpClient>.Instance).Submit("Ann", "ann@example.org", "Lights", "They blink.");

                Assert.False(result.Success);
                Assert.Contains("please send an email to support@", result.Message);
            }
            finally
            {
                silent.Stop();
            }
        }
    }
}
