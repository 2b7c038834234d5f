/*
 * Model for the noise gate threshold setting, holding its on/off state, level and level-change
 * command in overridden properties that store through SetProperty. Switching on or off is done by
 * building a new model, so an existing instance keeps its Active value.
 */
using Altevex.WPF.Abstractions;
using Prism.Commands;

namespace Altevex.WPF.Device.DeviceView.Models
{
    public class NoiseGateThresholdConfigurationModel : ActivatableLevelConfigurationModel
    {
        private bool _active;
        public override bool Active { get => _active; set => SetProperty(ref _active, value); }

        private DelegateCommand<double?> _levelChangedCommand;
        public override DelegateCommand<double?> LevelChangedCommand { get => _levelChangedCommand; set => SetProperty(ref _levelChangedCommand, value); }

        private bool _isDisabled;
        public override bool IsDisabled { get => _isDisabled; set => SetProperty(ref _isDisabled, value); }

        public NoiseGateThresholdConfigurationModel() : base() { }

        /// <summary>
        /// Copies Active, Level and the command from another instance; the same command object ends
        /// up referenced by both.
        /// </summary>
        public NoiseGateThresholdConfigurationModel(NoiseGateThresholdConfigurationModel config)
        {
            Active = config.Active;
            Level = config.Level;
            LevelChangedCommand = config.LevelChangedCommand;
        }

        /// <summary>
        /// Returns a new model with Active set to true, reusing this model's level and command;
        /// this instance stays as it is.
        /// </summary>
        public override IActivableConfigurationModel GetActivatedConfiguration()
        {
            return new NoiseGateThresholdConfigurationModel()
            {
                Active = true,
                Level = Level,
                LevelChangedCommand = LevelChangedCommand
            };
        }

        /// <summary>
        /// Same as the activated form, but with Active false.
        /// </summary>
        public override IActivableConfigurationModel GetDeactivatedConfiguration()
        {
            return new NoiseGateThresholdConfigurationModel()
            {
                Active = false,
                Level = Level,
                LevelChangedCommand = LevelChangedCommand
            };
        }
    }
}
