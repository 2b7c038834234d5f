/*
 * Model for the super human hearing setting. Besides the on/off state, level and level-change
 * command, it tracks the selected preset and whether the custom menu is open, all through
 * SetProperty-backed properties. Unlike the game dialog, noise gate and mic monitoring models, it
 * defines no methods that build activated or deactivated copies.
 */
using Altevex.SharedCore.Abstractions;
using Altevex.WPF.Abstractions;
using Prism.Commands;

namespace Altevex.WPF.Device.DeviceView.Models
{
    public class SuperHumanHearingConfigurationModel : ActivatableLevelConfigurationModel, ICustomCapableConfigurationModel, IDisableableConfigurationModel
    {
        private bool _active;
        public override bool Active { get => _active; set => SetProperty(ref _active, value); }

        private SuperHumanHearingPreset _preset;
        public SuperHumanHearingPreset Preset { get => _preset; set => SetProperty(ref _preset, value); }

        private bool _isCustomMenuOpenned;
        public bool IsCustomMenuOpenned { get => _isCustomMenuOpenned; set => SetProperty(ref _isCustomMenuOpenned, value); }

        private DelegateCommand<double?> _levelChangedCommand;
        public override DelegateCommand<double?> LevelChangedCommand { get => _levelChangedCommand; set => SetProperty(ref _levelChangedCommand, value); }

        private bool _isDisabled;
        public override bool IsDisabled { get => _isDisabled; set => SetProperty(ref _isDisabled, value); }

        public SuperHumanHearingConfigurationModel() : base() { }

        /// <summary>
        /// Copies the preset and the menu state along with Active, Level and the shared command
        /// reference.
        /// </summary>
        public SuperHumanHearingConfigurationModel(SuperHumanHearingConfigurationModel config)
        {
            Active = config.Active;
            Level = config.Level;
            Preset = config.Preset;
            IsCustomMenuOpenned = config.IsCustomMenuOpenned;
            LevelChangedCommand = config.LevelChangedCommand;
        }
    }
}
