using System;
using Altevex.AltevexApplication.SoftwareUpdate.WorkflowAbstractions;
using Altevex.WPF.EventHandling.SoftwareUpdateEvents;

namespace Altevex.WPF.Abstractions
{
    /// <summary>
    /// Picks the workflow that answers a user notification.
    /// </summary>
    public interface IWorkflowFactoryProvider
    {
        /// <summary>
        /// Returns a factory; the workflow is built only when the factory is invoked.
        /// </summary>
        Func<IAwaitableWorkflow> CreateWorkflowFactory(IUpdateNotificationUserEvent userNotificationEvent);
    }
}
