/*
 * Declares a workflow that is started and awaited in one asynchronous call.
 */
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.SoftwareUpdate.WorkflowAbstractions;

public interface IAwaitableWorkflow
{
    Task StartAndAwaitAsync();
}
