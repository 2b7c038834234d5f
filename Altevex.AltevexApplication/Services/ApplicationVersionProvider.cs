using System.Reflection;
using Altevex.AltevexApplication.Abstractions;

namespace Altevex.AltevexApplication.Services;

/// <summary>
/// The running program's version: that of its entry assembly (the WPF app), e.g. "1.0.0.0", which
/// parses as a System.Version.
/// </summary>
public class ApplicationVersionProvider : IApplicationVersionProvider
{
    public string GetApplicationVersion()
    {
        // The entry assembly is missing only in hosts that start no managed program of their own.
        var assembly = Assembly.GetEntryAssembly() ?? typeof(ApplicationVersionProvider).Assembly;

        return assembly.GetName().Version.ToString();
    }
}
