using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Models
{
    /// <summary>
    /// The polling rate in Hz and the rates the device offers.
    /// </summary>
    public class PollingRateConfigurationModel : BindableBase
    {
        /// <summary>
        /// Stands for a device without a settable polling rate.
        /// </summary>
        public static readonly PollingRateConfigurationModel Invalid = new PollingRateConfigurationModel { AvailableRates = new int[0] };

        private int _rate;
        private int[] _availableRates;

        public int Rate { get => _rate; set => SetProperty(ref _rate, value); }

        public int[] AvailableRates { get => _availableRates; set => SetProperty(ref _availableRates, value); }
    }
}
