namespace Altevex.SharedCore.Entities.KeyAssignment
{
    /// <summary>
    /// The group byte at the top of a function code (see KeyAssignmentHelper.CreateKeyCodeSequence).
    /// Keyboard keys use 12, the group the firmware code reads as a keyboard key.
    /// </summary>
    public enum AssignmentFunctionDomain
    {
        Keyboard = 12
    }
}
