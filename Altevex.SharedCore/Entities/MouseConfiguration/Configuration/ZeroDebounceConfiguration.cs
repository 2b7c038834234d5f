namespace Altevex.SharedCore.Entities.MouseConfiguration.Configuration
{
    /// <summary>
    /// Whether zero debounce is on.
    /// </summary>
    public class ZeroDebounceConfiguration
    {
        public bool Active { get; set; }
    }
}
