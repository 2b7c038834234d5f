/*
 * Bindable state for a solid colour: an active flag, the preset palette, the current colour as a
 * uint and the hex text-entry model.
 */
namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    public class CustomLightSolidColorsModel : Prism.Mvvm.BindableBase
    {
        private bool _isActive;
        private DefaultSolidColorsModel _defaultSolidColorsModel;
        /// <summary>
        /// The colour is stored as a raw uint. This class does no conversion or validation, and
        /// setting the same value again raises no notification.
        /// </summary>
        private uint _color;
        private HexInputControlModel _hexInputModel;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                SetProperty(ref _isActive, value);
            }
        }

        public DefaultSolidColorsModel DefaultSolidColorsModel
        {
            get { return _defaultSolidColorsModel; }
            set
            {
                SetProperty(ref _defaultSolidColorsModel, value);
            }
        }

        public uint Color
        {
            get { return _color; }
            set
            {
                SetProperty(ref _color, value);
            }
        }

        /// <summary>
        /// The text entry of the solid colour; its callback sends the colour to the device.
        /// </summary>
        public HexInputControlModel HexInputModel
        {
            get { return _hexInputModel; }
            set
            {
                SetProperty(ref _hexInputModel, value);
            }
        }
    }
}
