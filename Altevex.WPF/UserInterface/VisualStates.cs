/*
 * Visual state names for focus, each string equal to its constant name.
 */
namespace Altevex.WPF.UserInterface
{
    public static class VisualStates
    {
        public const string Focused = "Focused";

        public const string Unfocused = "Unfocused";
    }
}
