/*
 * Sets where an Altevex button's icon floats: None, Left or Right.
 */
namespace Altevex.Controls.Molecules
{
    public enum AltevexButtonIconFloat
    {
        None,
        Left,
        Right
    }
}
