/*
 * Older three-state firmware status; the Obsolete attribute raises a warning at every use.
 */
using System;

namespace Altevex.AltevexApplication.ConfigureDevice
{
	[Obsolete("The classes in the FirmwareUpdate namespace should be used instead")]
	public enum DeviceFirmwareState
	{
		Unknown,
		UpToDate,
		UpdateAvailable
	}
}
