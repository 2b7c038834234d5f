/*
 * Holds the lift-off distance as a plain integer level.
 */
namespace Altevex.AltevexApplication.DeviceConfig.Mouse.Models.Configuration
{
    public class LiftOffDistanceConfiguration
    {
        public int Level { get; set; }
    }
}
