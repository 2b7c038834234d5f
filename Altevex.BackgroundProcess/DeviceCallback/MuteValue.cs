/*
 * Muted is 0, so a default-initialized MuteValue reads as Muted.
 */
namespace Altevex.BackgroundProcess.DeviceCallback
{
    public enum MuteValue
    {
        Muted = 0,
        Unmuted = 1
    }
}
