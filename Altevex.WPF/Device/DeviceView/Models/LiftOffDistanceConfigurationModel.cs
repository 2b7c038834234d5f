using Altevex.WPF.Abstractions;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Models
{
    /// <summary>
    /// The lift-off distance level (the device's LiftoffDistanceConfigurationChange values), with
    /// a custom menu.
    /// </summary>
    public class LiftOffDistanceConfigurationModel : BindableBase, ICustomCapableConfigurationModel
    {
        /// <summary>
        /// Stands for a device without lift-off distance.
        /// </summary>
        public static readonly LiftOffDistanceConfigurationModel Invalid = new LiftOffDistanceConfigurationModel(0);

        private int _level;
        private bool _isCustomMenuOpenned;

        public LiftOffDistanceConfigurationModel(int level)
        {
            _level = level;
        }

        public int Level { get => _level; set => SetProperty(ref _level, value); }

        public bool IsCustomMenuOpenned { get => _isCustomMenuOpenned; set => SetProperty(ref _isCustomMenuOpenned, value); }
    }
}
