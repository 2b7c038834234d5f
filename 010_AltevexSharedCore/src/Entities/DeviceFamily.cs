using System;

namespace Altevex.SharedCore.Entities
{
    /// <summary>
    /// Families can be combined, so the values must stay powers of two. All includes every family,
    /// so a new family must also be added to All.
    /// </summary>
    [Flags]
    public enum DeviceFamily
    {
        Unknown = 0,
        Mouse = 1,
        Keyboard = 2,
        Headset = 4,
        Mousepad = 8,
        Microphone = 16,
        All = Mouse | Keyboard | Headset | Mousepad | Microphone
    }
}
