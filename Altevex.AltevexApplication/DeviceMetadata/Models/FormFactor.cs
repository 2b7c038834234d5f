/*
 * Size class of a device, where Unknown is the default zero value.
 */
namespace Altevex.AltevexApplication.DeviceMetadata.Models
{
	public enum FormFactor
	{
		Unknown,
		FullSize,
		TKL,
		Compact
	}
}
