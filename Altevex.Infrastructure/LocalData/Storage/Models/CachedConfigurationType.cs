/*
 * Numeric tags for kinds of cached configuration; 0, the default value, is Unknown.
 */
namespace Altevex.Infrastructure.LocalData.Storage.Models
{
    public enum CachedConfigurationType
    {
        Unknown                    = 0,
        KeyAssignmentConfiguration = 1,
        LightConfiguration         = 2,
        MouseConfiguration         = 3,
        HeadsetConfiguration       = 4
    }
}
