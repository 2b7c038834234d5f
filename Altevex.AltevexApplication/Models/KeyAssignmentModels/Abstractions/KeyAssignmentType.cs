/*
 * Lists the kinds of key assignment, with NoAssignment for the empty case.
 */
namespace Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;

public enum KeyAssignmentType
{
    Remap,
    Hotkey,
    SimplePreset,
    Shortcut,
    SoftwareDriven,
    Macro,
    NoAssignment
}
