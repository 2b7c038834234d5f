/*
 * Holds a headset channel mix level between 0 and 1 for binding and derives a Chat, Game or
 * Balanced category from it. Setting the level normalizes it, notifies listeners and runs the
 * level-changed command, unless the change comes through ChangeLevelWithoutCommandExecute.
 */
using Altevex.WPF.Abstractions;
using Prism.Commands;
using Prism.Mvvm;
using System;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.HeadsetControls
{
    public class ChannelMixConfigurationModel : BindableBase, IDisableableConfigurationModel, ILevelConfigurationModel
    {
        private DelegateCommand<double?> _levelChangedCommand;

        public ChannelMixType ChannelMixType
        {
            get
            {
                // Example: 0.6 or above gives Chat, 0.4 or below gives Game, and 0.5 gives
                // Balanced.
                if(_level >= 0.6)
                {
                    return ChannelMixType.Chat;
                }
                else if(_level <= 0.4)
                {
                    return ChannelMixType.Game;
                }
                else
                {
                    return ChannelMixType.Balanced;
                }
            }
        }

        public DelegateCommand<double?> LevelChangedCommand { get => _levelChangedCommand; set => SetProperty(ref _levelChangedCommand, value); }

        private bool _isDisabled;
        public bool IsDisabled { get => _isDisabled; set => SetProperty(ref _isDisabled, value); }

        private double _level;
        public double Level
        {
            get => _level;
            set
            {
                // Rounds to two places, then clamps, so 1.237 becomes 1.0 and -0.3 becomes 0.0.
                SetProperty(ref _level, Math.Min(Math.Max(Math.Round(value, 2), 0.0), 1.0));
                // The category has no field of its own, so it is announced on every set.
                RaisePropertyChanged(nameof(ChannelMixType));

                if (_executeLevelChangeCommand)
                {
                    // Passes the stored, normalized value, not the raw input.
                    LevelChangedCommand?.Execute(Level);
                }
            }
        }

        private bool _executeLevelChangeCommand = true;
        public void ChangeLevelWithoutCommandExecute(double newLevel)
        {
            // The flag skips the command only for this one assignment.
            _executeLevelChangeCommand = false;
            Level = newLevel;
            _executeLevelChangeCommand = true;
        }
    }
}
