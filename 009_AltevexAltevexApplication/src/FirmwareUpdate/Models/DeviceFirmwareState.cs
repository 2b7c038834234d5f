namespace Altevex.AltevexApplication.FirmwareUpdate.Models
{
	/// <summary>
	/// Separates an unknown device from an unknown version, and an ordinary update from a critical
	/// one.
	/// </summary>
	public enum DeviceFirmwareState
	{
		UnknownDevice,
		UnknownVersion,
		DeviceUpToDate,
		UpdateAvailable,
		CriticalUpdateAvailable
	}
}
