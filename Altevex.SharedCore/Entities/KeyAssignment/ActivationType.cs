/*
 * When a macro fires: on key release (0) or press (1).
 */
namespace Altevex.SharedCore.Entities.KeyAssignment
{
    public enum ActivationType
    {
        OnRelease = 0,
        OnPress = 1
    }
}
