/*
 * Byte constants that tag the kind of status report: software function, profile, DPI level,
 * polling rate or EasyShift change.
 */
namespace Altevex.AltevexApplication.Models.KeyAssignmentModels.SoftwareFunctions;

public static class StatusReportType
{
    public const byte SoftwareFunction = 0xf1;
    public const byte ProfileChange = 0x20;
    public const byte DpiLevelChange = 0xb0;
    public const byte PollingRateChange = 0xd0;
    public const byte EasyShift = 0xee;
}
