/*
 * Accepts a batch of process execution requests in one asynchronous call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Altevex.AltevexApplication.ExecuteProcess.Commands;

namespace Altevex.AltevexApplication.ExecuteProcess
{
	public interface IExecuteProcessHandler
	{
		Task RequestExecuteProcesses(IEnumerable<ProcessExecutionRequest> processes);
	}
}
