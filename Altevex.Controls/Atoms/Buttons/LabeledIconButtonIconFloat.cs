/*
 * Sets where a labeled icon button's icon floats: None, Left or Right.
 */
namespace Altevex.Controls.Atoms.Buttons
{
    public enum LabeledIconButtonIconFloat
    {
        None,
        Left,
        Right
    }
}
