/*
 * Lists the liftoff distance choices a mouse configuration change can select.
 */
namespace Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;

public enum LiftoffDistanceConfigurationChange
{
    VeryLow = 0,
    Low = 1,
    Custom = 2
}
