namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.SimplePresets
{
    /// <summary>
    /// Function numbers of the mouse key presets within their group (the second byte of Code);
    /// Primary is 1, matching MouseFunction.PrimaryKeyCode (0x01010000).
    /// </summary>
    public static class MouseCommand
    {
        public const int Primary = 1;
        public const int Secondary = 2;
        public const int WheelClick = 3;
        public const int DoubleClick = 4;
        public const int Backward = 5;
        public const int Forward = 6;
        public const int TiltLeft = 7;
        public const int TiltRight = 8;
        public const int ScrollUp = 9;
        public const int ScrollDown = 10;
    }

    /// <summary>
    /// Function numbers of the DPI presets within their group.
    /// </summary>
    public static class DpiCommands
    {
        public const int Next = 1;
        public const int Increment = 2;
        public const int Decrement = 3;
    }

    /// <summary>
    /// Function numbers of the multimedia presets within their group.
    /// </summary>
    public static class MultimediaCommand
    {
        public const int Previous = 1;
        public const int Next = 2;
        public const int PlayPause = 3;
        public const int Stop = 4;
        public const int Mute = 5;
        public const int IncrementVol = 6;
        public const int DecrementVol = 7;
    }

    /// <summary>
    /// Function numbers of the browser presets; they share the multimedia group, so they follow
    /// the multimedia numbers and no two presets get the same code.
    /// </summary>
    public static class BrowserCommand
    {
        public const int Mail = 8;
        public const int Search = 9;
        public const int Stop = 10;
        public const int Refresh = 11;
        public const int NewTab = 12;
        public const int NewWindow = 13;
    }

    /// <summary>
    /// Function numbers of the Easy Shift presets within their group.
    /// </summary>
    public static class EasyshiftTypes
    {
        public const int Press = 1;
    }

    /// <summary>
    /// Function numbers of the profile switch presets within their group.
    /// </summary>
    public static class ProfileType
    {
        public const int Next = 1;
        public const int Increment = 2;
        public const int Decrement = 3;
    }
}
