/*
 * Forwards calls from the rest of the application to the 3D view through Prism's event aggregator.
 * Each method looks up the matching event type and publishes its argument unchanged, so the
 * controller keeps no state beyond the aggregator and needs no call order of its own. The handling
 * is done by whoever subscribed to those events, and with no subscriber a publish has no effect.
 * Methods named Get... also return void, so any answer they produce can only come back through the
 * arguments object that was published.
 */
using Altevex.WPF.Wpf3d.Events;
using Prism.Events;

namespace Altevex.WPF.Wpf3d
{
    public class Device3DViewController : IDevice3DViewController
    {
        /// <summary>
        /// Events looked up from this aggregator by type resolve to the same instance that
        /// subscribers use, which is how this publisher and the 3D view meet.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        public Device3DViewController(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void ShowStageView(ShowStageEventArgs args)
        {
            _eventAggregator.GetEvent<ShowStageEvent>().Publish(args);
        }

        public void UpdateConnectedDevices(UpdateConnectedDevicesEventArgs args)
        {
            _eventAggregator.GetEvent<UpdateConnectedDevicesEvent>().Publish(args);
        }

        public void ShowDeviceConfigurationView(ShowDeviceConfigurationEventArgs args)
        {
            _eventAggregator.GetEvent<ShowDeviceConfigurationEvent>().Publish(args);
        }

        /// <summary>
        /// Unlike the other methods, the payload is a bare bool rather than an arguments object, so
        /// FocusChangeEvent subscribers receive only the flag.
        /// </summary>
        public void ChangeFocus(bool focus)
        {
            _eventAggregator.GetEvent<FocusChangeEvent>().Publish(focus);
        }

        public void SetButtonState(SetButtonStateEventArgs args)
        {
            _eventAggregator.GetEvent<SetButtonStateEvent>().Publish(args);
        }

        public void GetMouseOverButtonID(GetMouseOverButtonIDEventArgs args)
        {
            _eventAggregator.GetEvent<GetMouseOverButtonIDEvent>().Publish(args);
        }

        public void SetLEDColor(SetLEDColorEventArgs args)
        {
            _eventAggregator.GetEvent<SetLEDColorEvent>().Publish(args);
        }

        /// <summary>
        /// SetDiviceShiftLeftRight and SetDeviceShiftLeftRight below publish the same event with
        /// the same arguments type, so subscribers cannot tell which of the two was called.
        /// </summary>
        public void SetDiviceShiftLeftRight(SetDeviceShiftLeftRightEventArgs args)
        {
            _eventAggregator.GetEvent<SetDeviceShiftLeftRightEvent>().Publish(args);
        }

        public void SetDeviceShiftLeftRight(SetDeviceShiftLeftRightEventArgs args)
        {
            _eventAggregator.GetEvent<SetDeviceShiftLeftRightEvent>().Publish(args);
        }

        public void GetDeviceShiftLeftRight(DeviceShiftLeftRightEventArgs args)
        {
            _eventAggregator.GetEvent<DeviceShiftLeftRightEvent>().Publish(args);
        }

        public void SetRenderModeState(SetRenderModeStateEventArgs args)
        {
            _eventAggregator.GetEvent<SetRenderModeStateEvent>().Publish(args);
        }

        public void SetDeviceView(SetDeviceViewEventArgs args)
        {
            _eventAggregator.GetEvent<SetDeviceViewEvent>().Publish(args);
        }

        public void GetDevicePixelCoordsToScreenPositions(DevicePixelCoordsToScreenPositionsEventArgs args)
        {
            _eventAggregator.GetEvent<DevicePixelCoordsToScreenPositionsEvent>().Publish(args);
        }

        public void GetSelectedDevicePixelCoordsToScreenPositions(SelectedDevicePixelCoordsToScreenPositionsEventArgs args)
        {
            // This publishes SelectedDevicePixelCoordsToScreenPositionEvent, a separate event type
            // from the one in the method above, so only subscribers of the selected-device variant
            // receive it.
            _eventAggregator.GetEvent<SelectedDevicePixelCoordsToScreenPositionEvent>().Publish(args);
        }

        public void SetKeyboardTransform(KeyboardTransformUpdateEventArgs args)
        {
            _eventAggregator.GetEvent<KeyboardTransformUpdateEvent>().Publish(args);
        }

        public void SetKeyboardLEDAssignmentMode(SetKeyboardLEDAssignmentModeArgs args)
        {
            _eventAggregator.GetEvent<SetKeyboardLEDAssignmentModeEvent>().Publish(args);
        }

        public void GetMouseOverKeyboardArea(GetMouseOverKeyboardAreaEventArgs args)
        {
            _eventAggregator.GetEvent<GetMouseOverKeyboardAreaEvent>().Publish(args);
        }

        public void GetMouseOverKeyboardLEDId(GetMouseOverKeyboardLEDIdEventArgs args)
        {
            _eventAggregator.GetEvent<GetMouseOverKeyboardLEDIdEvent>().Publish(args);
        }
    }
}
