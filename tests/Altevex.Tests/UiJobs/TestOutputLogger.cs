using System;
using Microsoft.Extensions.Logging;
using Xunit.Abstractions;

namespace Altevex.Tests.UiJobs
{
    /// <summary>
    /// Writes the WPF side's log (information and up) to the output of the test that is running,
    /// so a job's path can be followed (shown for a failing test, or with a detailed console
    /// logger).
    /// </summary>
    internal sealed class TestOutputLogger : ILoggerProvider
    {
        public ITestOutputHelper Output { get; set; }

        public ILogger CreateLogger(string categoryName) => new CategoryLogger(this, categoryName);

        public void Dispose()
        {
        }

        private sealed class CategoryLogger : ILogger
        {
            private readonly TestOutputLogger _provider;
            private readonly string _category;

            public CategoryLogger(TestOutputLogger provider, string category)
            {
                _provider = provider;
                _category = category;
            }

            public IDisposable BeginScope<TState>(TState state) => null;

            public bool IsEnabled(LogLevel logLevel) => logLevel >= LogLevel.Information;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                try
                {
                    _provider.Output?.WriteLine($"{logLevel} {_category}: {formatter(state, exception)}{(exception == null ? "" : Environment.NewLine + exception)}");
                }
                catch (InvalidOperationException)
                {
                    // Between tests there is no output to write to.
                }
            }
        }
    }
}
