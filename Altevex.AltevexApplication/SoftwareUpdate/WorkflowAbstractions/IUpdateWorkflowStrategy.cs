/*
 * Declares an update workflow strategy that is started synchronously and returns no result.
 */
namespace Altevex.AltevexApplication.SoftwareUpdate.WorkflowAbstractions;

public interface IUpdateWorkflowStrategy
{
    void StartWorkflow();
}
