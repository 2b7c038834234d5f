using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Controls
{
    /// <summary>
    /// One tab button: the name of the view it navigates to, its caption, and whether it is the
    /// active tab.
    /// </summary>
    public class TabNavigationButtonModel : BindableBase
    {
        private bool _isActive;

        public TabNavigationButtonModel(string navigationKey, string title)
        {
            NavigationKey = navigationKey;
            Title = title;
        }

        public string NavigationKey { get; }

        public string Title { get; }

        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value);
        }
    }
}
