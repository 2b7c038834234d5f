namespace Altevex.WPF.Abstractions
{
    /// <summary>
    /// A setting that has a custom menu besides its presets; the flag tells whether that menu is
    /// open.
    /// </summary>
    public interface ICustomCapableConfigurationModel
    {
        bool IsCustomMenuOpenned { get; set; }
    }
}
