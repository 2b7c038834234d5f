/*
 * Macro repeat modes numbered 0 to 3; the default value 0 is Single.
 */
namespace Altevex.SharedCore.Entities.KeyAssignment
{
    public enum LoopType
    {
        Single = 0,
        Hold = 1,
        Toggle = 2,
        SingleAlternating = 3
    }
}
