/*
 * Lists four color pipe states: Idle, Hover, Selected and Inactive.
 */
namespace Altevex.Controls.Atoms
{
    public enum ColorPipeState
    {
        Idle,
        Hover,
        Selected,
        Inactive
    }
}
