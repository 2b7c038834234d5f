using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Altevex.SharedCore.Entities;

namespace Altevex.WPF.Wpf3d.RenderDevice
{
    /// <summary>
    /// This class represents a complete device like a keyboard, headset, mouse or mousepad for 3D rendering.
    /// Render modes can be set and queried. Device specific functions are also accessible. 
    /// This class holds dictionary with all supported device views and handles the device state machine.
    /// </summary>
    public class Wpf3DDevice
    {
        public ModelVisual3D ModelVisual3D { get; }

        /// <summary>
        /// Views keyed by identifier. AddView throws on a duplicate key, since it uses
        /// Dictionary.Add.
        /// </summary>
        private Dictionary<string, Wpf3DDeviceViewBase> _deviceViews;

        private Wpf3DDeviceViewBase _currentViewRef;
        /// <summary>
        /// The chosen mode is remembered so it can be reapplied on a view switch and after
        /// reconnecting.
        /// </summary>
        private Wpf3DDeviceViewBase.DeviceRenderModeState _currentRenderModeState;
        private bool _currentConnectionState;

        public float ZValue { get; set; }
        public float YPositionSelected { get; set; }
        public Guid DeviceId { get; set; }
        public DeviceFamily DeviceFamily { get; set; }
        public string MainDeviceViewIdentifier { get; set; }

        public Wpf3DDevice()
        {
            _deviceViews = new Dictionary<string, Wpf3DDeviceViewBase>();
            ModelVisual3D = new ModelVisual3D();
            _currentRenderModeState = Wpf3DDeviceViewBase.DeviceRenderModeState.LEDLit;
            _currentConnectionState = true;
        }

        public void AddView(string identifier, Wpf3DDeviceViewBase deviceView)
        {
            _deviceViews.Add(identifier, deviceView);
        }

        /// <summary>
        /// Detaches every view before attaching the chosen one, so only one view is ever shown. An
        /// unknown identifier throws after the views are removed, leaving nothing attached. The
        /// stored mode, or the Disconnected look while disconnected, is applied without a transition.
        /// </summary>
        public void SetToDeviceView(string identifier)
        {
            foreach (Wpf3DDeviceViewBase view in _deviceViews.Values)
            {
                if (ModelVisual3D.Children.Contains(view.ModelVisual3D)) ModelVisual3D.Children.Remove(view.ModelVisual3D);
            }

            _currentViewRef = _deviceViews[identifier];
            _currentViewRef.SetRenderModeState(_currentConnectionState ? _currentRenderModeState : Wpf3DDeviceViewBase.DeviceRenderModeState.Disconnected, false);
            ModelVisual3D.Children.Add(_currentViewRef.ModelVisual3D);
        }

        /// <summary>
        /// This and the other forwarding members need a view to be set first, through
        /// SetToDeviceView.
        /// </summary>
        public float GeometryBaseScale => _currentViewRef.GeometryBaseScale;

        public int Width => _currentViewRef.Width;

        public int Height => _currentViewRef.Height;

        public void SetToMainDeviceView()
        {
            SetToDeviceView(MainDeviceViewIdentifier);
        }

        public bool MouseInsideBounding()
        {
            return _currentViewRef.MouseInsideBounding();
        }

        public void CompareMouse()
        {
            _currentViewRef.CompareMouse();
        }

        public float Alpha
        {
            get => _currentViewRef.Alpha;
            set => _currentViewRef.Alpha = value;
        }

        public void SetFlyAnimationProgress(float progress)
        {
            _currentViewRef.SetFlyAnimationProgress(progress);
        }

        public void SetAnimationModeState(Wpf3DDeviceViewBase.DeviceAnimationState animationModeState)
        {
            _currentViewRef.SetAnimationModeState(animationModeState);
        }

        public void SetLEDColor(int ID, Color color, bool smoothTransition)
        {
            _currentViewRef.SetLEDColor(ID, color, smoothTransition);
        }

        /// <summary>
        /// While disconnected the mode is only stored. The view keeps its Disconnected look until
        /// SetConnectedState(true) applies the stored mode.
        /// </summary>
        public void SetRenderModeState(Wpf3DDeviceViewBase.DeviceRenderModeState renderModeState)
        {
            _currentRenderModeState = renderModeState;
            if (_currentConnectionState)
            {
                _currentViewRef.SetRenderModeState(renderModeState, true);
            }
        }

        /// <summary>
        /// Returns whether the connection changed, but reapplies the mode either way.
        /// </summary>
        public bool SetConnectedState(bool connected, bool smoothTransition)
        {
            bool stateChanged = (connected != _currentConnectionState);
            _currentConnectionState = connected;
            if (connected)
            {
                _currentViewRef.SetRenderModeState(_currentRenderModeState, smoothTransition);
            }
            else
            {
                _currentViewRef.SetRenderModeState(Wpf3DDeviceViewBase.DeviceRenderModeState.Disconnected, smoothTransition);
            }
            return stateChanged;
        }

        public bool UpdateFade(float deltaTime)
        {
            return _currentViewRef.UpdateFade(deltaTime);
        }

        /// <summary>
        /// Applies to every view, not only the current one, so switching views keeps these button
        /// states.
        /// </summary>
        public void SetAllButtonsState(DeviceButtonState normalState, DeviceButtonState mouseOverState)
        {
            foreach (Wpf3DDeviceViewBase view in _deviceViews.Values)
            {
                view.SetAllButtonsState(normalState, mouseOverState);
            }
        }

        /// <summary>
        /// This method translates an official device bitmap coords to an on-screen position. This method can only be used internally.
        /// You should not call it externally. Please use the TransformPixelCoordsToScreenPositions method instead.
        /// This method takes twice the time to calculate because the 2D to 3D visual transformation is calculated twice.
        /// </summary>
        /// <param name="coords"></param>
        /// <param name="visual"></param>
        /// <returns></returns>
        public List<int> DevicePixelCoordsToScreenPositions(List<int> coords, Visual visual)
        {
            return _currentViewRef.DevicePixelCoordsToScreenPositions(coords, visual);
        }

        /// <summary>
        /// This method translates an official device bitmap coords to an on-screen position. This method can only be used internally.
        /// You should not call it externally.
        /// This method is more efficient because it has the third parameter "transform" which avoids the transformation calculation clash explained under the previous method.
        /// </summary>
        /// <param name="coords"></param>
        /// <param name="visual"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        public List<int> TransformPixelCoordsToScreenPositions(List<int> coords, Visual visual, GeneralTransform3DTo2D transform)
        {
            return _currentViewRef.TransformPixelCoordsToScreenPositions(coords, visual, transform);
        }

        public void SetButtonState(int ID, DeviceButtonState normalState, DeviceButtonState mouseOverState)
        {
            _currentViewRef.SetButtonState(ID, normalState, mouseOverState);
        }

        public int GetMouseOverButtonID()
        {
            return _currentViewRef.GetMouseOverButtonID();
        }

        public void SetKeyboardLEDAssignmentMode(KeyboardLEDAssignmentMode keyboardLEDAssignmentMode, List<int> areaLEDIds, Color assignmentColor)
        {
            _currentViewRef.SetKeyboardLEDAssignmentMode(keyboardLEDAssignmentMode, areaLEDIds, assignmentColor);
        }

        public bool IsMouseOverKeyboardArea()
        {
            return _currentViewRef.IsMouseOverKeyboardArea();
        }

        public int GetMouseOverKeyboardLEDId()
        {
            return _currentViewRef.GetMouseOverKeyboardLEDId();
        }
    }
}
