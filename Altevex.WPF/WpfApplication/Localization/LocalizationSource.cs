using System.ComponentModel;
using System.Globalization;

namespace Altevex.WPF.WpfApplication.Localization
{
    /// <summary>
    /// The culture the texts are shown in. Changing it raises PropertyChanged with an empty name,
    /// so everything showing a text reads it again.
    /// </summary>
    public sealed class LocalizationSource : INotifyPropertyChanged
    {
        private CultureInfo _currentCulture = CultureInfo.CurrentUICulture;

        public static LocalizationSource Instance { get; } = new LocalizationSource();

        private LocalizationSource()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public CultureInfo CurrentCulture
        {
            get => _currentCulture;
            set
            {
                if (Equals(_currentCulture, value))
                {
                    return;
                }

                _currentCulture = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
    }
}
