/*
 * Carries a batch of executables to run in the background: the request wraps a sequence of
 * entries, each pairing an executable path with a correlation ID that is echoed back in the status
 * published for that entry.
 */
using System;
using System.Collections.Generic;

namespace Altevex.AltevexApplication.ExecuteProcess.Commands
{
    public class ExecuteProcessBackgroundRequest
    {
        public ExecuteProcessBackgroundRequest(IEnumerable<ProcessExecutionRequest> processes)
        {
            Processes = processes;
        }

        public IEnumerable<ProcessExecutionRequest> Processes { get; }
    }

    public class ProcessExecutionRequest
    {
        public ProcessExecutionRequest(string processExecutable, Guid correlationId)
        {
            ProcessExecutable = processExecutable;
            CorrelationId = correlationId;
        }
        public string ProcessExecutable { get; }
        public Guid CorrelationId { get; }
    }
}
