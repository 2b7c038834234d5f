using Altevex.WPF.WpfApplication.UiEvents;

namespace Altevex.WPF.Shell
{
    /// <summary>
    /// The pages App puts into the shell's regions at start. Each member is named as the page is
    /// registered for navigation, so nameof gives the navigation target.
    /// </summary>
    public static class Pages
    {
        public const string StageDisplay = NavigationPages.StageDisplay;

        public const string StageNavigation = NavigationPages.StageNavigation;

        public const string EmptyPage = NavigationPages.EmptyPage;

        public const string Wpf3DControl = nameof(Wpf3DControl);

        public const string NotificationBar = nameof(NotificationBar);
    }
}
