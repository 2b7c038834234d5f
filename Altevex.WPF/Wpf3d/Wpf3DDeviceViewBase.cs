/*
 * Maps between the pixel grid of a rendered device and positions in a WPF 3D viewport. The device
 * is treated as a flat rectangle of Width by Height pixels, centred on the model origin in the z=0
 * plane and scaled by GeometryBaseScale. Projecting ModelVisual3D into the Viewport3D turns points
 * of that rectangle into viewport coordinates, and this is used both for pixel-to-screen lookups
 * and for testing where the mouse sits. The size is read from the render model on every call. Most
 * of the remaining virtual members are empty or return false or -1 here.
 */
using Altevex.WPF.Wpf3d.Model;
using Altevex.WPF.Wpf3d.RenderDevice;
using Altevex.WPF.Wpf3d.Utils;
using System.Collections.Generic;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Altevex.WPF.Wpf3d
{
    public class Wpf3DDeviceViewBase : IWpf3DDeviceView
    {
        public enum DeviceAnimationState
        {
            OnWheel,
            FlyUpDownAnimation,
            Interactive,
        };

        public enum DeviceRenderModeState
        {
            LEDLit,
            KeyAssignment,
            KeyAssignmentLoaded,
            Neutral,
            Disconnected
        };

        protected Device3DRenderModelBase _renderModel;
        public ModelVisual3D ModelVisual3D { get; protected set; }

        protected Viewport3D _viewPortRef;
       
        /// <summary>
        /// Model units per device pixel: with 0.0011, a device 400 pixels wide spans 0.44 units,
        /// from -0.22 to +0.22. It is public, mutable and read on every conversion, so changing it
        /// rescales every later mapping.
        /// </summary>
        public float GeometryBaseScale = 0.0011f;

        public Wpf3DDeviceViewBase(Device3DRenderModelBase renderModel, Viewport3D viewPort)
        {
            _viewPortRef = viewPort;

            _renderModel = renderModel;
            // Starts empty. The mapping methods project it with TransformToAncestor(_viewPortRef),
            // which WPF allows only once it sits under that viewport in the visual tree.
            ModelVisual3D = new ModelVisual3D();
        }

        public int Width
        {
            get { return _renderModel.Width; }
        }

        public int Height
        {
            get { return _renderModel.Height; }
        }

        public List<int> TransformPixelCoordsToScreenPositions(List<int> coords, Visual visual, GeneralTransform3DTo2D transform3Dto2D)
        {
            // Without an overlay visual, DPI is taken as 1 and the overlay origin equals the
            // viewport origin, so the offset below is zero and the results are plain viewport
            // coordinates.
            DpiScale dpiScale = visual == null ? new DpiScale(1, 1) : VisualTreeHelper.GetDpi(visual);

            Point zeroPointInVisual = new Point(0, 0);
            Point viewPortOrigin = _viewPortRef.PointToScreen(zeroPointInVisual);
            Point overlayOrigin = visual == null ? viewPortOrigin : visual.PointToScreen(zeroPointInVisual);
            // PointToScreen gives physical pixels, so the gap between the two origins is divided
            // by the DPI scale to get device-independent units. At 150% DPI, an overlay 30 pixels
            // right of the viewport gives an offset of 20.
            int pixelOffsetX = (int)((overlayOrigin.X - viewPortOrigin.X) / dpiScale.DpiScaleX);
            int pixelOffsetY = (int)((overlayOrigin.Y - viewPortOrigin.Y) / dpiScale.DpiScaleY);

            float halfWidth = _renderModel.Width / 2.0f * GeometryBaseScale;
            float halfHeight = _renderModel.Height / 2.0f * GeometryBaseScale;

            List<int> transformedCoords = new List<int>();
            // coords is a flat list of x,y pairs. Integer division drops a trailing unpaired
            // value, and an empty list yields an empty result.
            for (int i = 0; i < coords.Count / 2; i++)
            {
                // Pixel (0,0) is the top-left corner: x grows rightward from -halfWidth, and y is
                // flipped so that rows grow downward from +halfHeight. With Width 400, pixel x 100
                // maps to -0.22 + 0.11 = -0.11.
                Point keyScreenCoords = transform3Dto2D.Transform(new Point3D(-halfWidth + coords[i * 2] * GeometryBaseScale, halfHeight - coords[i * 2 + 1] * GeometryBaseScale, 0));
                transformedCoords.Add((int)keyScreenCoords.X - pixelOffsetX);
                transformedCoords.Add((int)keyScreenCoords.Y - pixelOffsetY);
            }

            return transformedCoords;
        }

        public List<int> DevicePixelCoordsToScreenPositions(List<int> coords, Visual visual)
        {
            return TransformPixelCoordsToScreenPositions(coords, visual, ModelVisual3D.TransformToAncestor(_viewPortRef));
        }

        /// <summary>
        /// Takes the horizontal extent from the projected left and right edge midpoints and the
        /// vertical extent from the top and bottom midpoints, then scales the mouse position within
        /// that box to device pixels. This treats the projection as an upright rectangle, and a box
        /// whose max does not exceed its min admits no mouse position.
        /// </summary>
        protected Vector2 CalculatMouseInBoxCoords(GeneralTransform3DTo2D transform)
        {
            float halfWidth = _renderModel.Width / 2.0f * GeometryBaseScale;
            float halfHeight = _renderModel.Height / 2.0f * GeometryBaseScale;

            float minX = (float)transform.Transform(new Point3D(-halfWidth, 0, 0)).X;
            float maxX = (float)transform.Transform(new Point3D(halfWidth, 0, 0)).X;
            // The model top (+halfHeight) supplies minY, because viewport Y grows downward, so in
            // an upright projection the top edge has the smaller Y.
            float minY = (float)transform.Transform(new Point3D(0, +halfHeight, 0)).Y;
            float maxY = (float)transform.Transform(new Point3D(0, -halfHeight, 0)).Y;

            // The mouse position is truncated to whole viewport units before the bounds test.
            int mouseX = (int)MouseUtils.CorrectGetPosition(_viewPortRef).X;
            int mouseY = (int)MouseUtils.CorrectGetPosition(_viewPortRef).Y;

            if (mouseX >= minX && mouseX <= maxX && mouseY >= minY && mouseY <= maxY)
            {
                // Example: minX 100, maxX 300, mouse X 150 and Width 400 give 50 / 200 * 400 =
                // 100. A mouse exactly on maxX yields Width, one past the last pixel index.
                return new Vector2
                (
                    (int)((float)(mouseX - minX) / (maxX - minX) * _renderModel.Width),
                    (int)((float)(mouseY - minY) / (maxY - minY) * _renderModel.Height)
                );
            }
            else
            {
                // (-1,-1) marks a mouse outside the box. No inside result is negative, so callers
                // can test X >= 0.
                return new Vector2(-1, -1);
            }
        }

        public virtual bool MouseInsideBounding()
        {
            GeneralTransform3DTo2D transform = ModelVisual3D.TransformToAncestor(_viewPortRef);

            // A null transform counts as the mouse being outside.
            if (transform != null)
            {
                return CalculatMouseInBoxCoords(transform).X >= 0;
            }

            else return false;
        }

        public virtual void CompareMouse(){}

        public virtual float Alpha { get; set; }

        public virtual void SetLEDColor(int ID, Color color, bool smoothTransition){}

        public virtual void SetRenderModeState(DeviceRenderModeState renderModeState, bool smoothTransition){}

        public virtual bool UpdateFade(float deltaTime)
        {
            return false;
        }

        public virtual void SetAllButtonsState(DeviceButtonState normalState, DeviceButtonState mouseOverState) {}

        public virtual void SetButtonState(int ID, DeviceButtonState normalState, DeviceButtonState mouseOverState) {}

        public virtual int GetMouseOverButtonID() {return -1;}

        public virtual void SetKeyboardLEDAssignmentMode(KeyboardLEDAssignmentMode keyboardLEDAssignmentMode, List<int> areaLEDIds, Color assignmentColor)
        {
            
        }

        public virtual bool IsMouseOverKeyboardArea()
        {
            return false;
        }

        public virtual int GetMouseOverKeyboardLEDId()
        {
            return -1;
        }

        public virtual void SetFlyAnimationProgress(float progress) {}

        public virtual void SetAnimationModeState(DeviceAnimationState animationModeState) { }
    }
}
