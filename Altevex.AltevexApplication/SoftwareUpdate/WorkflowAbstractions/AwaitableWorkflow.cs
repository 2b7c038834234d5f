using System.Threading.Tasks;

namespace Altevex.AltevexApplication.SoftwareUpdate.WorkflowAbstractions;

/// <summary>
/// Base of a workflow that can be awaited: StartAndAwaitAsync starts it and completes once the
/// workflow calls SignalWorkflowComplete.
/// </summary>
public abstract class AwaitableWorkflow : IAwaitableWorkflow, IUpdateWorkflowStrategy
{
    private readonly TaskCompletionSource<bool> _workflowCompletion = new();

    public abstract void StartWorkflow();

    public async Task StartAndAwaitAsync()
    {
        StartWorkflow();
        await _workflowCompletion.Task;
    }

    /// <summary>
    /// Marks the workflow as finished; calling it again has no effect.
    /// </summary>
    protected void SignalWorkflowComplete()
    {
        _workflowCompletion.TrySetResult(true);
    }
}
