// Stand-in for Prism 8's Prism.Mvvm.BindableBase (package not served here): only the members the WPF program calls.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Prism.Mvvm
{
    /// <summary>Base of view models: raises <see cref="PropertyChanged"/> for property setters.</summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores <paramref name="value"/> and raises PropertyChanged for
        /// <paramref name="propertyName"/>, unless the value equals the stored one.
        /// </summary>
        /// <returns>True when the value changed.</returns>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>Raises PropertyChanged for <paramref name="propertyName"/>.</summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }
}
