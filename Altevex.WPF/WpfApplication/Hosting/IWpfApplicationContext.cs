/*
 * Contract for hosting a WPF Application. It exposes the Application, its Dispatcher, the shutdown
 * mode and whether lifetime propagates to the host, along with start and stop control.
 */
using System.Windows;
using System.Windows.Threading;

namespace Altevex.WPF.WpfApplication.Hosting
{
    public interface IWpfApplicationContext
    {
        Application Application { get; }

        Dispatcher Dispatcher { get; }

        bool PropagateLifetimeToHost { get; set; }

        ShutdownMode ShutdownMode { get; set; }

        bool ApplicationIsRunning { get; }

        void StartApplication();

        void StopApplication();
    }
}
