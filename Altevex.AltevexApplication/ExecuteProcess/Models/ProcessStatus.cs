/*
 * Immutable result record for one executed process, holding the executable path as given, the
 * correlation ID from its request, and whether the run counted as success or failure.
 */
using System;

namespace Altevex.AltevexApplication.ExecuteProcess.Models
{
    public class ProcessStatus
    {
        public ProcessStatus(string processName, Guid correlationId, ProcessExecuterStatus processExecuterStatus)
        {
            ProcessName = processName;
            CorrelationId = correlationId;
            ProcessExecuterStatus = processExecuterStatus;
        }

        public string ProcessName { get; }
        public Guid CorrelationId { get; }
        public ProcessExecuterStatus ProcessExecuterStatus { get; }
    }
}
