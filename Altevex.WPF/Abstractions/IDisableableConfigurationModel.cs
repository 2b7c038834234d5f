namespace Altevex.WPF.Abstractions
{
    /// <summary>
    /// A setting whose control can be shown greyed out.
    /// </summary>
    public interface IDisableableConfigurationModel
    {
        bool IsDisabled { get; set; }
    }
}
