using System;

namespace Altevex.WPF.Abstractions
{
    /// <summary>
    /// An object that is handed the generic host's service provider before it starts.
    /// </summary>
    public interface IHostServiceProviderAware
    {
        IServiceProvider ServiceProvider { set; }
    }
}
