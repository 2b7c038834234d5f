/*
 * Contract for driving a 3D device view. It has commands such as showing the stage or
 * configuration view, setting button states, LED colors, render mode and keyboard transform, and
 * queries such as which button, keyboard area or LED is under the mouse. Every member takes a
 * single event-args object, except ChangeFocus, which takes a bool. The file also defines the
 * keyboard LED assignment modes that IWpf3DDeviceView.SetKeyboardLEDAssignmentMode accepts.
 */
using Altevex.WPF.Wpf3d.Events;
using Altevex.WPF.Wpf3d.RenderDevice;
using System.Windows.Media.Media3D;

namespace Altevex.WPF.Wpf3d
{
    public interface IDevice3DViewController
    {
        void ShowStageView(ShowStageEventArgs args);

        void UpdateConnectedDevices(UpdateConnectedDevicesEventArgs args);

        void ShowDeviceConfigurationView(ShowDeviceConfigurationEventArgs args);

        void ChangeFocus(bool focus);        

        void SetButtonState(SetButtonStateEventArgs args);

        /// <summary>
        /// Like the other Get methods this is void, so its answer can only come back through the
        /// args object.
        /// </summary>
        void GetMouseOverButtonID(GetMouseOverButtonIDEventArgs args);

        void GetMouseOverKeyboardArea(GetMouseOverKeyboardAreaEventArgs args);

        void GetMouseOverKeyboardLEDId(GetMouseOverKeyboardLEDIdEventArgs args);
        
        void SetLEDColor(SetLEDColorEventArgs args);

        void SetDeviceShiftLeftRight(SetDeviceShiftLeftRightEventArgs args);

        void GetDeviceShiftLeftRight(DeviceShiftLeftRightEventArgs args);

        void SetDeviceView(SetDeviceViewEventArgs args);

        void GetDevicePixelCoordsToScreenPositions(DevicePixelCoordsToScreenPositionsEventArgs args);

        void GetSelectedDevicePixelCoordsToScreenPositions(SelectedDevicePixelCoordsToScreenPositionsEventArgs args);

        void SetRenderModeState(SetRenderModeStateEventArgs args);

        void SetKeyboardTransform(KeyboardTransformUpdateEventArgs args);

        void SetKeyboardLEDAssignmentMode(SetKeyboardLEDAssignmentModeArgs args);
    }

    public enum KeyboardLEDAssignmentMode { None, SingleKey, Area, AreaDragDrop}
}
