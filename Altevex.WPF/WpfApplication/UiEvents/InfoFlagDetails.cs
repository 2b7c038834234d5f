using System;

namespace Altevex.WPF.WpfApplication.UiEvents
{
    /// <summary>
    /// What an info flag shows: an error or a plain message, its title and text, and for how long
    /// it stays (null leaves that to the notification bar).
    /// </summary>
    public class InfoFlagDetails
    {
        public InfoFlagDetails(bool isError, string title, string message, TimeSpan? duration = null)
        {
            IsError = isError;
            Title = title;
            Message = message;
            Duration = duration;
        }

        public bool IsError { get; }

        public string Title { get; }

        public string Message { get; }

        public TimeSpan? Duration { get; }
    }
}
