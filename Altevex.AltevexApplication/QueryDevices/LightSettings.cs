/*
 * Plain data naming a lighting effect for one device PID, with name/value arguments.
 */
namespace Altevex.AltevexApplication.QueryDevices
{
    public class LightSettings
    {
        public string DevicePid { get; set; }

        public string EffectName { get; set; }

        public (string Name, string Value)[] EffectConfigurationArgs { get; set; }
    }
}
