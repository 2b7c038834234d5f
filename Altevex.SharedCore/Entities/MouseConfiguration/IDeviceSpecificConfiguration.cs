namespace Altevex.SharedCore.Entities.MouseConfiguration
{
    /// <summary>
    /// Marks the settings model of one device family (mouse, keyboard, headset, ...).
    /// </summary>
    public interface IDeviceSpecificConfiguration
    {
    }
}
