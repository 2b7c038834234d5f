/*
 * Classifies a primary PID as belonging to a dongle, a device, or unknown.
 */
namespace Altevex.SharedCore.Entities.Serialization.Enums;

public enum PrimaryPidType
{
    /// <summary>
    /// Zero is the default of an unset enum value, so unset reads as Unknown.
    /// </summary>
    Unknown = 0,
    Dongle = 1,
    Device = 2
}
