/*
 * Lift-off distance choice with values 0 to 2, where Custom is 2.
 */
namespace Altevex.AltevexApplication.DeviceConfig.Mouse.Models.ConfigurationChange
{
	public enum LiftoffDistanceConfigurationChange
	{
		VeryLow = 0,
		Low = 1,
		Custom = 2
	}
}
