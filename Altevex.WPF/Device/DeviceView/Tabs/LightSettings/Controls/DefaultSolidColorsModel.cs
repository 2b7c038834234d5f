/*
 * A bindable holder for the list of preset colours as uint values. Replacing the list raises a
 * notification, but adding items to or removing items from the same List does not.
 */
using System.Collections.Generic;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    public class DefaultSolidColorsModel : Prism.Mvvm.BindableBase
    {
        private List<uint> _availableColorPresets;

        public List<uint> AvailableColorPresets
        {
            get { return _availableColorPresets; }
            set
            {
                SetProperty(ref _availableColorPresets, value);
            }
        }
    }
}
