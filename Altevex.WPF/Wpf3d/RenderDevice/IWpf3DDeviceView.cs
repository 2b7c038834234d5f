/*
 * Contract for one rendered 3D device model. It covers LED colors by ID, button looks, render and
 * animation modes, an Alpha value with fading, fly animation progress, and mouse hit tests for
 * buttons, keyboard areas and LEDs. SetLEDColor and SetRenderModeState take a smooth-transition
 * flag. UpdateFade takes a time step and returns a bool.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Altevex.WPF.Wpf3d.RenderDevice
{
    public interface IWpf3DDeviceView
    {
        void CompareMouse();

        float Alpha { get; set; }

        void SetLEDColor(int ID, Color color, bool smoothTransition);

        void SetRenderModeState(Wpf3DDeviceViewBase.DeviceRenderModeState renderModeState, bool smoothTransition);

        bool UpdateFade(float deltaTime);

        void SetAllButtonsState(DeviceButtonState normalState, DeviceButtonState mouseOverState);

        /// <summary>
        /// Each button holds two looks: its normal state and the state shown while the mouse is
        /// over it.
        /// </summary>
        void SetButtonState(int ID, DeviceButtonState normalState, DeviceButtonState mouseOverState);

        int GetMouseOverButtonID();

        void SetKeyboardLEDAssignmentMode(KeyboardLEDAssignmentMode keyboardLEDAssignmentMode, List<int> areaLEDIds, Color assignmentColor);

        bool IsMouseOverKeyboardArea();

        int GetMouseOverKeyboardLEDId();

        void SetFlyAnimationProgress(float progress);

        void SetAnimationModeState(Wpf3DDeviceViewBase.DeviceAnimationState animationModeState);

        List<int> TransformPixelCoordsToScreenPositions(List<int> coords, Visual visual, GeneralTransform3DTo2D transform3Dto2D);
    }

    public enum DeviceButtonState
    {
        Invisible,
        OutlineGrey,
        OutlineWhite,
        OutlineBlue,
        OutlineHighlightBlue,
        OutlineRed,
        OutlineHighlightRed,
        FilledBlue,
        Dangerzone,
    }
}
