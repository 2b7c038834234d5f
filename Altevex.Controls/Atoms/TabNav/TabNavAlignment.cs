/*
 * Chooses whether tab navigation is aligned to the Top or the Bottom.
 */
namespace Altevex.Controls.Atoms.TabNav
{
    public enum TabNavAlignment
    {
        Top,
        Bottom
    }
}
