/*
 * Holds the bindable data for one navigation button: its key, button type, icon style, title,
 * state and visibility.
 */
using Altevex.WPF.GlobalPages.GlobalSettings.Factories;
using Altevex.WPF.WpfApplication.Localization;
using Prism.Mvvm;
using System.Windows;

namespace Altevex.WPF.GlobalPages.GlobalSettings.Controls
{
    public class NavigationButtonControlModel : BindableBase
    {
        private string _navigationKey;
        private NavigationButton _type;
        private Style _iconStyle;
        private string _title;
        private NavigationButtonState _state;
        private bool _isVisible;
        /// <summary>
        /// Registers through PropertyChangedEventManager, a weak event, so the long-lived
        /// LocalizationSource.Instance does not keep this model alive. The empty property name
        /// subscribes to every property change that the source reports.
        /// </summary>
        public NavigationButtonControlModel()
        {
            System.ComponentModel.PropertyChangedEventManager.AddHandler(LocalizationSource.Instance,
              (sender, args) =>
              {
                  // Anything bound to Title re-reads it whenever the localization source changes,
                  // even though the stored string stays the same.
                  RaisePropertyChanged(nameof(Title));
              }, string.Empty);
        }

        public string NavigationKey
        {
            get => _navigationKey;
            set => SetProperty(ref _navigationKey, value);
        }

        public NavigationButton Type
        {
            get => _type;
            set => SetProperty(ref _type, value);
        }

        public Style IconStyle
        {
            get => _iconStyle;
            set => SetProperty(ref _iconStyle, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public NavigationButtonState State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }
    }
}
