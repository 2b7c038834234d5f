namespace Altevex.BackgroundProcess.KeyAssignment.Abstractions
{
    /// <summary>
    /// Writes and reads key assignments straight in the device's firmware. Same members as
    /// IKeyAssignmentConfigurator.
    /// </summary>
    public interface IHardwareAssignmentHandler : IKeyAssignmentConfigurator
    {
    }
}
