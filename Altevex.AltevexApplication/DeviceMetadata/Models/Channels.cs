/*
 * Audio channel layouts from stereo up to 7.2 surround, with Invalid as the last member.
 */
namespace Altevex.AltevexApplication.DeviceMetadata.Models
{
	public enum Channels
	{
		Stereo,
		Surround_51,
		Surround_71,
		Surround_72,
		Invalid
	}
}
