using Altevex.AltevexApplication.ExecuteProcess.Models;
using Prism.Events;

// The UI event sits in the namespace of the process notifications, which all its users import;
// it lives here because the application layer has no Prism.
namespace Altevex.AltevexApplication.ExecuteProcess.Events
{
    /// <summary>
    /// Forwards a process status to the UI (the update workflows wait for theirs).
    /// </summary>
    public class ProcessStatusEvent : PubSubEvent<ProcessStatus>
    {
    }
}
