/*
 * Three states of a navigation button: idle, active and disabled.
 */
namespace Altevex.WPF.GlobalPages.GlobalSettings.Controls
{
    public enum NavigationButtonState
    {
        Idle,
        Active,
        Disabled
    }
}
