// The equalizer models import this namespace, which is the application layer's; SharedCore cannot
// reference that project, so the type is kept here under the namespace its users import.
namespace Altevex.AltevexApplication.DeviceConfig.Headset.Models.Configuration
{
    /// <summary>
    /// Bass and treble boost of the equalizer: whether each is on and its level.
    /// </summary>
    public class SoundBoostConfiguration
    {
        public double BassBoostLevel { get; set; }

        public bool IsBassBoostEnabled { get; set; }

        public double TrebleBoostLevel { get; set; }

        public bool IsTrebleBoosEnabled { get; set; }
    }
}
