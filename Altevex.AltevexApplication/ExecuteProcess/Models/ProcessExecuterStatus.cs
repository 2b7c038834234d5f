/*
 * Outcome of running a process, where Success is the default zero value.
 */
namespace Altevex.AltevexApplication.ExecuteProcess.Models
{
	public enum ProcessExecuterStatus
	{
		Success,
		Failed
	}
}
