/*
 * Connection status carried by core events, with only two states.
 */
namespace Altevex.AltevexApplication.CoreEvents
{
	public enum ConnectionStatus
	{
		Connected,
		Disconnected
	}
}
