/*
 * Seven global settings pages, with values running from 0 (Preferences) to 6 (About).
 */
namespace Altevex.WPF.GlobalPages.GlobalSettings.Factories
{
    public enum NavigationButton
    {
        Preferences,
        Help,
        Contact,
        UpdateOptions,
        Nofifications,
        Privacy,
        About
    }
}
