// Stand-in contact-form server (stubs/UpdateServers), because the real one is not reachable here: checks and keeps the messages it receives.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UpdateServers
{
    /// <summary>
    /// Answers {status, message}: 1 when the message is kept; 2 to 6 with the reason when a field
    /// is empty or the email has no '@'. Kept messages are listed at GET and, when a log file is
    /// set, appended to it as JSON lines.
    /// </summary>
    public sealed class ContactFormInbox
    {
        private readonly ConcurrentQueue<ContactMessage> _messages = new ConcurrentQueue<ContactMessage>();
        private readonly string _logPath;
        private readonly object _logLock = new object();

        public ContactFormInbox(string logPath)
        {
            _logPath = string.IsNullOrEmpty(logPath) ? null : logPath;
        }

        public IEnumerable<ContactMessage> Messages => _messages.ToArray();

        public ContactFormAnswer Receive(string name, string email, string title, string text)
        {
            var refusal = string.IsNullOrWhiteSpace(name) ? new ContactFormAnswer(2, "Please enter your name.")
                : string.IsNullOrWhiteSpace(email) ? new ContactFormAnswer(3, "Please enter your email address.")
                : !email.Contains('@') ? new ContactFormAnswer(4, "Please enter a valid email address.")
                : string.IsNullOrWhiteSpace(title) ? new ContactFormAnswer(5, "Please enter a subject.")
                : string.IsNullOrWhiteSpace(text) ? new ContactFormAnswer(6, "Please enter a message.")
                : null;
            if (refusal != null)
            {
                return refusal;
            }

            var message = new ContactMessage(DateTimeOffset.UtcNow, name, email, title, text);
            _messages.Enqueue(message);
            if (_logPath != null)
            {
                lock (_logLock)
                {
                    File.AppendAllText(_logPath, JsonSerializer.Serialize(message) + Environment.NewLine);
                }
            }

            return new ContactFormAnswer(1, "Message sent.");
        }
    }

    public sealed record ContactFormAnswer(int Status, string Message);

    public sealed record ContactMessage(DateTimeOffset Received, string Name, string Email, string Title, string Text);
}
