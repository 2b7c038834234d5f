/*
 * Bindable state for the custom-light section: an active flag, the solid-colour model, the picker
 * model and the chosen LightEffectType. Each of these raises change notification through
 * SetProperty. Disabled supplies a shared inactive instance with both sub-models null and the
 * effect set to None.
 */
using Altevex.SharedCore.Entities.LightingConfiguration;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    public class CustomLightSettingsControlModel : BindableBase
    {
        /// <summary>
        /// The object initializer runs each property setter, so each one raises PropertyChanged
        /// before any listener can exist. The field is static and not readonly, so all users share
        /// one mutable instance.
        /// </summary>
        public static CustomLightSettingsControlModel Disabled = new CustomLightSettingsControlModel()
        {
            IsActive = false,
            CustomLightSolidColorsModel = null,
            LightPickerControlModel = null,
            CustomLightEffectType = LightEffectType.None
        };

        private bool _isActive;
        private CustomLightSolidColorsModel _customLightSolidColorsModel;
        private LightPickerControlModel _lightPickerControlModel;
        private LightEffectType _customLightEffectType;

        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value);
        }

        public CustomLightSolidColorsModel CustomLightSolidColorsModel
        {
            get => _customLightSolidColorsModel;
            set => SetProperty(ref _customLightSolidColorsModel, value);
        }

        public LightPickerControlModel LightPickerControlModel
        {
            get => _lightPickerControlModel;
            set => SetProperty(ref _lightPickerControlModel, value);
        }

        public LightEffectType CustomLightEffectType
        {
            get => _customLightEffectType;
            set => SetProperty(ref _customLightEffectType, value);
        }
    }
}
