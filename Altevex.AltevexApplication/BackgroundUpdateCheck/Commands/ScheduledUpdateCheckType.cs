/*
 * Selects which scheduled background check runs: application software or device firmware.
 */
namespace Altevex.AltevexApplication.BackgroundUpdateCheck.Commands
{
	public enum ScheduledUpdateCheckType
	{
		AltevexSoftwareUpdate,
		DeviceFirmwareUpdate
	}
}
