namespace Altevex.SharedCore.Entities.DeviceState
{
    public enum ConnectionStatus
    {
        /// <summary>
        /// Disconnected is 0 and is the default.
        /// </summary>
        Disconnected = 0,
        Connected = 1,
        /// <summary>
        /// The state could not be read.
        /// </summary>
        Unknown = 2
    }
}
