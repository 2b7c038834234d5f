/*
 * Bindable state handed to FlyoutTabsControl: the preset colour palette, a flag for showing
 * features in development, a LightFX sub-model and a flag for whether LightFX is active. Each
 * setter raises PropertyChanged through SetProperty, and only when the value changes. No property
 * here updates another, so LightFX and LightFXActive are set independently.
 */
using Altevex.SharedCore.Entities;
using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    public class FlyoutTabsControlModel : BindableBase
    {
        private DefaultSolidColorsModel _defaultColors;
        private bool _showFeaturesInDevelopment;
        private LightFXControlModel _lightFX;
        private bool _lightFXActive;

        public DefaultSolidColorsModel DefaultColors
        {
            get { return _defaultColors; }
            set
            {
                SetProperty(ref _defaultColors, value);
            }
        }

        public bool ShowFeaturesInDevelopment
        {
            get { return _showFeaturesInDevelopment; }
            set
            {
                SetProperty(ref _showFeaturesInDevelopment, value);
            }
        }

        public LightFXControlModel LightFX
        {
            get { return _lightFX; }
            set
            {
                SetProperty(ref _lightFX, value);
            }
        }

        public bool LightFXActive
        {
            get { return _lightFXActive; }
            set
            {
                SetProperty(ref _lightFXActive, value);
            }
        }
    }
}
