/*
 * Hosted background service that drains the request channel and runs the executables of each batch
 * one after another, publishing one ProcessStatusNotification per entry. ExecuteAsync hands
 * ExecuteProcesses to the channel reader as its handler until the stopping token fires. The stored
 * sequence is enumerated only here, so a deferred sequence from the caller is evaluated at this
 * point.
 */
using MediatR;
using Microsoft.Extensions.Hosting;
using Altevex.AltevexApplication.ExecuteProcess.Commands;
using Altevex.AltevexApplication.ExecuteProcess.Events;
using Altevex.AltevexApplication.ExecuteProcess.Models;
using Altevex.SharedCore.Messaging.Channels;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.ExecuteProcess.Services
{
    public class ExecuteProcessBackgroundService : BackgroundService
    {
        private readonly ICommandChannelReader<ExecuteProcessBackgroundRequest> _channel;
        private readonly IMediator _mediator;

        public ExecuteProcessBackgroundService(ICommandChannelReader<ExecuteProcessBackgroundRequest> channel, IMediator mediator)
        {
            _channel = channel;
            _mediator = mediator;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            try
            {
                await _channel.ReadFromChannelAndHandle(ExecuteProcesses, stoppingToken);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private async Task ExecuteProcesses(ExecuteProcessBackgroundRequest arg)
        {
            var processExecuter = new ProcessExecuter();
            foreach (var process in arg.Processes)
            {
                ProcessStatus processStatus = null;
                try
                {
                    // RunExecutable blocks until the process exits, so entries run strictly in
                    // sequence; a non-zero exit code becomes Failed without any exception.
                    processStatus = new ProcessStatus(process.ProcessExecutable, process.CorrelationId, processExecuter.RunExecutable(process.ProcessExecutable));

                    await _mediator.Publish(new ProcessStatusNotification(processStatus));
                }
                catch (Exception)
                {
                    // Any exception, whether from starting the process or from publishing the
                    // success status, turns into a Failed status for the same path and correlation
                    // ID.
                    await _mediator.Publish(new ProcessStatusNotification(new ProcessStatus(process.ProcessExecutable, process.CorrelationId, ProcessExecuterStatus.Failed)));
                }

            }
        }
    }
}
