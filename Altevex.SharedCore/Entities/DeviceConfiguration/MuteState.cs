/*
 * Muted is 0 and Unmuted 1, the opposite of a true-means-muted flag.
 */
namespace Altevex.SharedCore.Entities.DeviceConfiguration
{
    public enum MuteState
    {
        Muted = 0,
        Unmuted = 1
    }
}
