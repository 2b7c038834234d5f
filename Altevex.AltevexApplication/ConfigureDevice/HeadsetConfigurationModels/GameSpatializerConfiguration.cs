/*
 * Mutable on/off flag for the game spatializer setting.
 */
namespace Altevex.AltevexApplication.ConfigureDevice.HeadsetConfigurationModels;

public class GameSpatializerConfiguration
{
    public bool Active { get; set; }
}
