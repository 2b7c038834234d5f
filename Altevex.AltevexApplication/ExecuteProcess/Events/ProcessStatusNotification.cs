/*
 * MediatR notification carrying one ProcessStatus, published after an executable from a background
 * batch has finished or failed.
 */
using MediatR;
using Altevex.AltevexApplication.ExecuteProcess.Models;

namespace Altevex.AltevexApplication.ExecuteProcess.Events
{
    public class ProcessStatusNotification : INotification
    {
        public ProcessStatusNotification(ProcessStatus processStatus)
        {
            ProcessStatus = processStatus;
        }
        public ProcessStatus ProcessStatus { get; }
    }
}
