/*
 * Enumerates the layers that a key assignment can belong to.
 */
namespace Altevex.AltevexApplication.Models.KeyAssignmentModels;

public enum KeyAssignmentLayer
{
    Windows,
    EasyShift,
    FN,
    GameMode
}
