using Prism.Commands;

namespace Altevex.WPF.Abstractions
{
    /// <summary>
    /// A setting with a level slider; the command is told each new level.
    /// </summary>
    public interface ILevelConfigurationModel
    {
        double Level { get; set; }

        DelegateCommand<double?> LevelChangedCommand { get; set; }
    }
}
