/*
 * Two-valued on/off switch state that the configurator change methods take for features that can
 * be turned on or off.
 */
namespace Altevex.AltevexApplication.Abstractions
{
	public enum ActiveState
	{
		Inactive,
		Active
	}
}
