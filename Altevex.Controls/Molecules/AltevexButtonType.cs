/*
 * Four button kinds: Neutral, Negative, Positive and Primary, in that order.
 */
namespace Altevex.Controls.Molecules
{
    public enum AltevexButtonType
    {
        Neutral,
        Negative,
        Positive,
        Primary
    }
}
