using Altevex.SharedCore.Entities.DeviceConfiguration;

namespace Altevex.SharedCore.Entities.HeadsetConfigurationModels
{
    /// <summary>
    /// Game dialog boost: whether it is on and its level.
    /// </summary>
    public class GameDialogLevelConfiguration
    {
        /// <summary>
        /// Stands in for a headset without game dialog boost.
        /// </summary>
        public static readonly GameDialogLevelConfiguration Invalid = new GameDialogLevelConfiguration();

        /// <summary>
        /// State as a bool: true is Active. Declared before State, so when both are read back from
        /// JSON the State value is the one kept.
        /// </summary>
        public bool Active
        {
            get => State == ActiveState.Active;
            set => State = value ? ActiveState.Active : ActiveState.Inactive;
        }

        public ActiveState State { get; set; }

        public double Level { get; set; }
    }
}
