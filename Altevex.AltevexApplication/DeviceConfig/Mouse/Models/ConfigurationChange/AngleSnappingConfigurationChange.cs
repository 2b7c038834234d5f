/*
 * Angle snapping switch numbered from 1, so the default value 0 matches no member.
 */
namespace Altevex.AltevexApplication.DeviceConfig.Mouse.Models.ConfigurationChange
{
	public enum AngleSnappingConfigurationChange
	{
		SetActive = 1,
		SetInactive = 2,
	}
}
