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
        Dongle = 32,
        Controller = 64,
        Synpound = 128,
        Aspire = 256,
        Aimo = 512,
        AudioJack = 1024,
        Monitor = 2048,
        TweedsDSeries = 4096,
        All = Mouse | Keyboard | Headset | Mousepad | Microphone | Dongle | Controller | Synpound | Aspire | Aimo | AudioJack | Monitor | TweedsDSeries,
        /// <summary>
        /// Other names and combinations: NoDevice is Unknown, Receiver is Dongle, Headphones is
        /// Headset, Pad is Mousepad, Any is All; MorphicDevice (the devices a shortcut can run on)
        /// is Mouse | Keyboard, and HeadphonesMouseAndKeyboard is Headset | Mouse | Keyboard.
        /// </summary>
        NoDevice = Unknown,
        Receiver = Dongle,
        Headphones = Headset,
        Pad = Mousepad,
        Any = All,
        MorphicDevice = Mouse | Keyboard,
        HeadphonesMouseAndKeyboard = Headset | Mouse | Keyboard
    }
}
