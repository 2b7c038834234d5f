namespace Altevex.AltevexApplication.SoftwareUpdate.WorkflowAbstractions;

/// <summary>
/// A workflow with nothing to do: it completes as soon as it is started.
/// </summary>
public class EmptyWorkflow : AwaitableWorkflow
{
    public override void StartWorkflow()
    {
        SignalWorkflowComplete();
    }
}
