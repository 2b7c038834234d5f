/*
 * Model for the variable mic monitoring setting, keeping the on/off state, level and level-change
 * command in overridden properties stored through SetProperty. Turning it on or off yields a new
 * model rather than changing this one, with the level and command passed along.
 */
using Altevex.WPF.Abstractions;
using Prism.Commands;

namespace Altevex.WPF.Device.DeviceView.Models
{
    public class VariableMicMonitoringConfigurationModel : ActivatableLevelConfigurationModel
    {
        private bool _active;
        public override bool Active { get => _active; set => SetProperty(ref _active, value); }

        private DelegateCommand<double?> _levelChangedCommand;
        public override DelegateCommand<double?> LevelChangedCommand { get => _levelChangedCommand; set => SetProperty(ref _levelChangedCommand, value); }

        private bool _isDisabled;
        public override bool IsDisabled { get => _isDisabled; set => SetProperty(ref _isDisabled, value); }

        public VariableMicMonitoringConfigurationModel() : base() { }

        /// <summary>
        /// Duplicates Active, Level and the command from the given model; the command is copied as
        /// a reference, so both models invoke the same object.
        /// </summary>
        public VariableMicMonitoringConfigurationModel(VariableMicMonitoringConfigurationModel config)
        {
            Active = config.Active;
            Level = config.Level;
            LevelChangedCommand = config.LevelChangedCommand;
        }

        /// <summary>
        /// Builds a new instance with Active true and this model's current level and command,
        /// without altering this instance.
        /// </summary>
        public override IActivableConfigurationModel GetActivatedConfiguration()
        {
            return new VariableMicMonitoringConfigurationModel() 
            { 
                Active = true, 
                Level = Level, 
                LevelChangedCommand = LevelChangedCommand 
            };
        }

        /// <summary>
        /// Mirror of the activated form, giving a new instance with Active false.
        /// </summary>
        public override IActivableConfigurationModel GetDeactivatedConfiguration()
        {
            return new VariableMicMonitoringConfigurationModel() 
            { 
                Active = false, 
                Level = Level, 
                LevelChangedCommand = LevelChangedCommand 
            };
        }
    }
}
