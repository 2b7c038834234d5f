/*
 * Byte codes for status report kinds: software function, profile change, DPI level change, polling
 * rate change and easy shift.
 */
namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Services
{
    public static class StatusReportType
    {
        public const byte SoftwareFunction = 0xF1;
        public const byte ProfileChange = 0x20;
        public const byte DpiLevelChange = 0xB0;
        public const byte PollingRateChange = 0xD0;
        public const byte EasyShift = 0xEE;
    }
}
