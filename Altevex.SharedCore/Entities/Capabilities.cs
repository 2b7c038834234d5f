/*
 * Capability name strings grouped by device kind: generic ones, keyboard ones with nested layout
 * and form factor groups, and mouse ones. Each is a compile-time string constant, so matching is
 * on the text value.
 */
namespace Altevex.SharedCore.Entities
{
    public static class Capabilities
    {
        public static class Generic
        {
            /// <summary>
            /// The value differs from the constant's name: anything matching on text must look for
            /// "Wireless", not "Battery".
            /// </summary>
            public const string Battery = "Wireless";
            public const string AutomaticStandby = "AutomaticStandby";
            public const string PowerSaving = "PowerSaving";
            public const string HardwareProfiles = "HardwareProfiles";
            public const string SoftwareProfiles = "SoftwareProfiles";
            public const string WirelessConfigurableOverCable = "WirelessConfigurableOverCable";
            public const string RequiresSoftwareAssignments = "RequiresSoftwareAssignments";
            public const string Macros = "Macros";
        }

        public static class Keyboard
        {
            public const string PrimaryLayerAssignable = "PrimaryLayerAssignable";

            public static class Layout
            {
                /// <summary>
                /// The values are upper case, "ANSI" and "ISO", unlike the constant names.
                /// </summary>
                public const string Ansi = "ANSI";
                public const string Iso = "ISO";
            }

            public static class Form
            {
                public const string TKL = "TKL";
                public const string Compact = "Compact";
                public const string FullSize = "FullSize";
            }
        }

        public static class Mouse
        {
            public const string Dpi = "Dpi";
            public const string PollingRate = "PollingRate";
            public const string AngleSnapping = "AngleSnapping";
            public const string ZeroDebounce = "ZeroDebounce";
            public const string LiftOffDistance = "LiftOffDistance";
        }
    }
}
