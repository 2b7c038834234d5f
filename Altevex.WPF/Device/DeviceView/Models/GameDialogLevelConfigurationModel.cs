/*
 * Holds the on/off state, level and level-change command for the game dialog level setting, each
 * behind an overridden property that stores through SetProperty. The Get...Configuration methods
 * do not mutate this object; each returns a fresh model with Active forced on or off and the level
 * and command carried over.
 */
using Altevex.WPF.Abstractions;
using Prism.Commands;

namespace Altevex.WPF.Device.DeviceView.Models
{
    public class GameDialogLevelConfigurationModel : ActivatableLevelConfigurationModel
    {
        private bool _active;
        public override bool Active { get => _active; set => SetProperty(ref _active, value); }

        private DelegateCommand<double?> _levelChangedCommand;
        public override DelegateCommand<double?> LevelChangedCommand { get => _levelChangedCommand; set => SetProperty(ref _levelChangedCommand, value); }

        private bool _isDisabled;
        public override bool IsDisabled { get => _isDisabled; set => SetProperty(ref _isDisabled, value); }

        public GameDialogLevelConfigurationModel() : base() { }

        /// <summary>
        /// Copies Active, Level and the command reference; the command object is shared with the
        /// source, not cloned.
        /// </summary>
        public GameDialogLevelConfigurationModel(GameDialogLevelConfigurationModel config)
        {
            Active = config.Active;
            Level = config.Level;
            LevelChangedCommand = config.LevelChangedCommand;
        }

        /// <summary>
        /// Leaves this instance as it is and returns a separate object whose Active is true.
        /// </summary>
        public override IActivableConfigurationModel GetActivatedConfiguration()
        {
            return new GameDialogLevelConfigurationModel() 
            { 
                Active = true, 
                Level = Level, 
                LevelChangedCommand = LevelChangedCommand 
            };
        }

        public override IActivableConfigurationModel GetDeactivatedConfiguration()
        {
            return new GameDialogLevelConfigurationModel() 
            { 
                Active = false, 
                Level = Level, 
                LevelChangedCommand = LevelChangedCommand 
            };
        }
    }
}
