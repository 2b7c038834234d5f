/*
 * Focus change of a content region; Unchanged is 0, so it is the default.
 */
namespace Altevex.WPF.WpfApplication.Navigation.Events
{
    public enum ContentRegionState
    {
        Unchanged = 0,
        Focused,
        Unfocused
    }
}
