/*
 * Builds the lists of settings navigation buttons, five main entries and two additional ones, each
 * in a fixed order. Every model carries a type, a title and an icon style looked up from
 * application resources. The caller's flag controls which entries are shown, and the Contact entry
 * is always visible. Each call returns a new list, so callers can change it without affecting
 * later calls.
 */
using System.Collections.Generic;
using System.Windows;

using Altevex.WPF.GlobalPages.GlobalSettings.Controls;

namespace Altevex.WPF.GlobalPages.GlobalSettings.Factories
{
    static class NavigationButtonFactory
    {
        /// <summary>
        /// The returned order is the order the models are added. Preferences is the only entry
        /// given an explicit Active state, and the other entries keep the model's default state. If
        /// isShowFeaturesInDevelopment is false, Contact is the only visible button.
        /// </summary>
        public static IList<NavigationButtonControlModel> CreateMainSettings(bool isShowFeaturesInDevelopment)
        {
            List<NavigationButtonControlModel> items = new List<NavigationButtonControlModel>();
            // Every NavigationKey in this method follows the pattern "GlobalSettings" plus the tab
            // name plus "Tab".
            items.Add(new NavigationButtonControlModel
            {
                NavigationKey = "GlobalSettingsPreferencesTab",
                Type = NavigationButton.Preferences,
                Title = "Preferences",
                IconStyle = GetIconStyleResource("PreferencesIconStyle"),
                State = NavigationButtonState.Active,
                IsVisible = isShowFeaturesInDevelopment
            });

            items.Add(new NavigationButtonControlModel
            {
                NavigationKey = "GlobalSettingsHelpTab",
                Type = NavigationButton.Help,
                Title = "Help",
                IconStyle = GetIconStyleResource("HelpIconStyle"),
                IsVisible = isShowFeaturesInDevelopment
            });

            // Visibility is hard-coded to true here, so Contact stays reachable whatever the flag
            // says.
            items.Add(new NavigationButtonControlModel
            {
                NavigationKey = "GlobalSettingsContactTab",
                Type = NavigationButton.Contact,
                Title = "Contact",
                IconStyle = GetIconStyleResource("ContactIconStyle"),
                IsVisible = true
            });

            items.Add(new NavigationButtonControlModel
            {
                NavigationKey = "GlobalSettingsUpdateOptionsTab",
                Type = NavigationButton.UpdateOptions,
                Title = "Update-Options",
                IconStyle = GetIconStyleResource("UpdatesIconStyle"),
                IsVisible = isShowFeaturesInDevelopment
            });

            items.Add(new NavigationButtonControlModel
            {
                NavigationKey = "GlobalSettingsNotificationsTab",
                Type = NavigationButton.Nofifications,
                Title = "Notifications",
                IconStyle = GetIconStyleResource("NotificationIconStyle"),
                IsVisible = isShowFeaturesInDevelopment
            });

            return items;
        }

        /// <summary>
        /// These two models get no NavigationKey, unlike the main entries, so they keep the model's
        /// default key. Both are hidden when the flag is false.
        /// </summary>
        public static IList<NavigationButtonControlModel> CreateAdditionalSettings(bool isShowFeaturesInDevelopment)
        {
            List<NavigationButtonControlModel> items = new List<NavigationButtonControlModel>();
            items.Add(new NavigationButtonControlModel
            {
                Type = NavigationButton.Privacy,
                Title = "Privacy",
                IconStyle = GetIconStyleResource("PrivacyIconStyle"),
                IsVisible = isShowFeaturesInDevelopment
            });

            items.Add(new NavigationButtonControlModel
            {
                Type = NavigationButton.About,
                Title = "About Altevex",
                IconStyle = GetIconStyleResource("AboutIconStyle"),
                IsVisible = isShowFeaturesInDevelopment
            });

            return items;
        }

        /// <summary>
        /// This returns null in three cases: no current Application exists, the key is not found,
        /// or the resource under that key is not a Style. Callers therefore have to accept a null
        /// IconStyle.
        /// </summary>
        private static Style GetIconStyleResource(string icon)
        {
            return Application.Current?.TryFindResource(icon) as Style;
        }
    }
}
