/*
 * Tags the kinds of cached device configuration, with Unknown as the zero default.
 */
namespace Altevex.BackgroundProcess.LocalData
{
    public enum CachedConfigurationType
    {
        Unknown,
        KeyAssignmentConfiguration,
        LightConfiguration,
        MouseConfiguration,
        HeadsetConfiguration
    }
}
