/*
 * Disconnected is declared first, so it is value 0 and the default status.
 */
namespace Altevex.BackgroundProcess.DeviceConfig.DeviceState
{
    public enum DeviceStatus
	{
        Disconnected,
		StandByIdle,
		Active
	}
}
