/*
 * Kinds of information message: Info, Error, Warning and Hint, in order.
 */
namespace Altevex.Controls.Molecules
{
    public enum InformationType
    {
        Info,
        Error,
        Warning,
        Hint
    }
}
