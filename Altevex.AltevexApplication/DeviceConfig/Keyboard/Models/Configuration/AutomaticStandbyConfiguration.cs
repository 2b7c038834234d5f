/*
 * Plain settable container for the automatic standby on/off flags and an integer timer, with no
 * check on the timer's range.
 */
namespace Altevex.AltevexApplication.DeviceConfig.Keyboard.Models.Configuration
{
    public class AutomaticStandbyConfiguration
    {
        public bool Active { get; set; }
        public bool IlluminationEnabled { get; set; }
        public bool SensorEnabled { get; set; }
        public bool SecButtonsEnabled { get; set; }
        public int StandbyTimer { get; set; }
    }
}
