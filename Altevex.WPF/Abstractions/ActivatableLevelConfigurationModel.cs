using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.Abstractions
{
    /// <summary>
    /// Base of the level settings that can also be switched on and off. Each subclass keeps its
    /// own Active, IsDisabled and command; the level lives here, and a changed level is handed to
    /// the level command.
    /// </summary>
    public abstract class ActivatableLevelConfigurationModel : BindableBase, IActivableConfigurationModel, ILevelConfigurationModel, IDisableableConfigurationModel
    {
        public abstract bool Active { get; set; }

        public abstract DelegateCommand<double?> LevelChangedCommand { get; set; }

        public abstract bool IsDisabled { get; set; }

        private double _level;
        public double Level
        {
            get => _level;
            set
            {
                if (SetProperty(ref _level, value))
                {
                    LevelChangedCommand?.Execute(value);
                }
            }
        }

        /// <summary>
        /// A subclass without copies of its own switches this instance on and returns it.
        /// </summary>
        public virtual IActivableConfigurationModel GetActivatedConfiguration()
        {
            Active = true;
            return this;
        }

        /// <summary>
        /// A subclass without copies of its own switches this instance off and returns it.
        /// </summary>
        public virtual IActivableConfigurationModel GetDeactivatedConfiguration()
        {
            Active = false;
            return this;
        }
    }
}
