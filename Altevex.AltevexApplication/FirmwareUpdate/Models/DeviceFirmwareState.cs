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
		CriticalUpdateAvailable,
		/// <summary>
		/// No firmware metadata is known for the device, which is what UnknownDevice means.
		/// </summary>
		NoMetadata = UnknownDevice
	}
}
