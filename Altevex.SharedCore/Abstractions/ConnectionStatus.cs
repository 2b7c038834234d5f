namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// Two states only; there is no intermediate connecting state.
    /// </summary>
    public enum ConnectionStatus
    {
        Disconnected,
        Connected,
        /// <summary>
        /// The state could not be read.
        /// </summary>
        Unknown
    }
}
