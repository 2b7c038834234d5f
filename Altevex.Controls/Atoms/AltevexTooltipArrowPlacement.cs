/*
 * Names the four sides a tooltip arrow can take, plus None.
 */
namespace Altevex.Controls.Atoms
{
    public enum AltevexTooltipArrowPlacement
    {
        Left,
        Top,
        Right,
        Bottom,
        None
    }
}
