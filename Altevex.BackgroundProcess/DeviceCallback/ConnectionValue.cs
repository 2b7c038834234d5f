/*
 * Connected is 0x01 and Disconnected is 0x02, so an uninitialized value of 0 matches neither.
 */
namespace Altevex.BackgroundProcess.DeviceCallback
{
    public enum ConnectionValue
    {
        Connected = 0x01,
        Disconnected = 0x02
    }
}
