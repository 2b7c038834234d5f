/*
 * Key event direction: down is 1, up is 2; 0 has no name.
 */
namespace Altevex.SharedCore.Entities.KeyAssignment
{
    public enum KeyActionType
    {
        KeyDown = 1,
        KeyUp = 2
    }
}
