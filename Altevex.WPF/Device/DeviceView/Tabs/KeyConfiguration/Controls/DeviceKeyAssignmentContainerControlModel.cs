/*
 * Holds the models that make up a device's key assignment view: connector lines, the key layer
 * switch, the keyboard, the optional view rotation control, and a flag for whether info models
 * show. Only the rotation model is created here, from the constructor's arguments. The others are
 * assigned from outside through setters that raise change notifications, so bound views update
 * when a model is swapped.
 */
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.WPF.Device.DeviceView.Tabs.GeneralControls;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls
{
    public class DeviceKeyAssignmentContainerControlModel : BindableBase
    {
        private ConnectorLinesContainerModel _connectorLinesContainerModel;
        private KeyLayerSwitchContainerControlModel _keyLayerSwitchModel;
        private KeyboardControlModel _keyboadModel;
        private DeviceViewRotationControlModel _deviceViewRotationControlModel;
        private bool _infoModelsVisible;

        public DeviceKeyAssignmentContainerControlModel(
            bool hasDeviceRotation,
            DelegateCommand<Altevex.Controls.Models.Enums.RotationState?> rotateDeviceCommand,
            IEnumerable<DisplayData> displayData)
        {
            // When the device has no rotation, DeviceViewRotationControlModel stays null and the
            // command and display data are not used. Consumers must handle a null rotation model.
            if (hasDeviceRotation)
                DeviceViewRotationControlModel = new DeviceViewRotationControlModel(rotateDeviceCommand, displayData);
        }

        public ConnectorLinesContainerModel ConnectorLinesContainerModel
        {
            get => _connectorLinesContainerModel;
            set => SetProperty(ref _connectorLinesContainerModel, value);
        }

        public KeyLayerSwitchContainerControlModel KeyLayerSwitchModel
        {
            get => _keyLayerSwitchModel;
            set => SetProperty(ref _keyLayerSwitchModel, value);
        }

        public KeyboardControlModel KeyboardModel
        {
            get => _keyboadModel;
            set => SetProperty(ref _keyboadModel, value);
        }

        public DeviceViewRotationControlModel DeviceViewRotationControlModel
        {
            get => _deviceViewRotationControlModel;
            set => SetProperty(ref _deviceViewRotationControlModel, value);
        }

        public bool InfoModelsVisible
        {
            get => _infoModelsVisible;
            set => SetProperty(ref _infoModelsVisible, value);
        }
    }
}
