namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// Should be used by classes that needs to restart Host
    /// </summary>
    public interface IOperatingSystemHostLifetime
    {
        /// <summary>
        /// Reboots Host
        /// </summary>
        void RebootHost();
    }
}
