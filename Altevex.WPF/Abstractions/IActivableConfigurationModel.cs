namespace Altevex.WPF.Abstractions
{
    /// <summary>
    /// A setting that can be switched on and off. The copies let a toggle hand over the switched
    /// setting without changing the one currently shown.
    /// </summary>
    public interface IActivableConfigurationModel
    {
        bool Active { get; set; }

        IActivableConfigurationModel GetActivatedConfiguration();

        IActivableConfigurationModel GetDeactivatedConfiguration();
    }
}
