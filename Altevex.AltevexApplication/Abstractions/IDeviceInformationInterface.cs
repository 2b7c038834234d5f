using System.Threading.Tasks;
using Altevex.SharedCore.Entities.DeviceState;

namespace Altevex.AltevexApplication.Abstractions
{
	/// <summary>
	/// Queries live status from a connected device.
	/// </summary>
	public interface IDeviceInformationInterface
	{
		/// <summary>
		/// The PID is passed as a string here, while some other services take an int.
		/// </summary>
		Task<BatteryStatus> QueryDeviceBatteryStatus(string devicePID);
		/// <summary>
		/// The firmware version the device reports; an implementation that cannot read it reports
		/// the unknown version.
		/// </summary>
		Task<FirmwareVersion> GetPhysicalDeviceFirmwareVersion(string pid) => Task.FromResult(FirmwareVersion.UnkownVersion);
	}
}
