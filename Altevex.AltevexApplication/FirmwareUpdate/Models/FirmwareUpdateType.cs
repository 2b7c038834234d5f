/*
 * Kind of firmware update, where Unknown is the default zero value.
 */
namespace Altevex.AltevexApplication.FirmwareUpdate.Models
{
	public enum FirmwareUpdateType
	{
		Unknown,
		Critical,
		Bugfix,
		Feature,
		Improvement
	}
}
