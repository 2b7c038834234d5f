namespace Altevex.SharedCore.Entities.DeviceConfiguration
{
    public enum ActiveState
    {
        /// <summary>
        /// The numbers are stored and sent as they are, so they must not change.
        /// </summary>
        Inactive = 0,
        Active = 1,
        /// <summary>
        /// Other names for the same two states.
        /// </summary>
        Disable = Inactive,
        Enable = Active
    }
}
