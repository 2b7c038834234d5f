/*
 * Mute state with explicit values: Muted is 0 and Unmuted is 1.
 */
namespace Altevex.AltevexApplication.Abstractions
{
	public enum MuteState
	{
		Muted = 0,
		Unmuted = 1
	}
}
