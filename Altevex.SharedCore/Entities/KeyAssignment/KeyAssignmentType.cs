/*
 * Key assignment kinds numbered 0 to 6; NoAssignment is 6, not the default 0.
 */
namespace Altevex.SharedCore.Entities.KeyAssignment
{
    public enum KeyAssignmentType
    {
        Remap = 0,
        Hotkey = 1,
        SimplePreset = 2,
        Shortcut = 3,
        SoftwareDriven = 4,
        Macro = 5,
        NoAssignment = 6
    }
}
