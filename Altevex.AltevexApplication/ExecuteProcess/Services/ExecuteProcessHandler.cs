/*
 * Producer side of background process execution: the handler only queues the given entries as one
 * request on the command channel. It returns once the write completes, not once the processes have
 * run, and never reports their outcome itself.
 */
using Altevex.AltevexApplication.ExecuteProcess.Commands;
using Altevex.AltevexApplication.ExecuteProcess.Events;
using Altevex.SharedCore.Messaging.Channels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.ExecuteProcess.Services
{
    public class ExecuteProcessHandler : IExecuteProcessHandler
    {
        private readonly ICommandChannelWriter<ExecuteProcessBackgroundRequest> _channelWriter;

        public ExecuteProcessHandler(ICommandChannelWriter<ExecuteProcessBackgroundRequest> channelWriter)
        {
            _channelWriter = channelWriter;
        }

        public async Task RequestExecuteProcesses(IEnumerable<ProcessExecutionRequest> processes)
        {
            var executeProcessRequest = new ExecuteProcessBackgroundRequest(processes);

            await _channelWriter.WriteAsync(executeProcessRequest);
        }
    }
}
