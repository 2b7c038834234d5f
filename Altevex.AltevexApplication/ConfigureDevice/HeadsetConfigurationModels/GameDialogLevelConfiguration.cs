/*
 * Mutable game/dialog level setting: an on/off flag and a double level.
 */
namespace Altevex.AltevexApplication.ConfigureDevice.HeadsetConfigurationModels;

public class GameDialogLevelConfiguration
{
    public bool Active { get; set; }
    public double Level { get; set; }
}
