/*
 * Marks whether a firmware update event signals the start of the update or its finish.
 */
namespace Altevex.AltevexApplication.FirmwareUpdate.Events
{
	public enum FirmwareUpdateLifecycleStage
	{
		UpdateStarting,
		UpdateFinished
	}
}
