/*
 * Renders a mousepad in a WPF 3D viewport as layered textures in one Model3DGroup: a cross-fading
 * background, a key-assignment outline, one layer per LED and one per button. Images come from the
 * image pool under the model's base path, and the finished group becomes the content of the base
 * class's ModelVisual3D. Render-mode changes switch LED, background and outline visibility but
 * never touch button states, which stay as SetButtonState or SetAllButtonsState left them. Fades
 * started by smooth transitions advance only when a caller keeps calling UpdateFade with elapsed
 * time.
 */
using System.Collections.Generic;
using System.Numerics;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Altevex.WPF.Wpf3d.Model;
using Altevex.WPF.Wpf3d.RenderDevice;
using Vector2 = System.Numerics.Vector2;

namespace Altevex.WPF.Wpf3d
{
    public class Wpf3DMousepadDeviceView : Wpf3DDeviceViewBase, IWpf3DDeviceView
    {
        /// <summary>
        /// Holds every layer; button layers get this group passed in rather than being added
        /// through AddToGroup.
        /// </summary>
        private readonly Model3DGroup _model3DGroup;
        /// <summary>
        /// Switches between the base image and the monochrome image and between foreground and
        /// background positions as render modes change.
        /// </summary>
        private readonly Wpf3DCrossFadeLayer _backgroundLayer;
        private readonly Wpf3DFadeLayer _buttonOutlineLayer;
        /// <summary>
        /// Layers keyed by render-model IDs; lookups by unknown ID are ignored, not errors.
        /// </summary>
        private readonly Dictionary<int, Wpf3DLedLayer> _leds;
        private readonly Dictionary<int, Wpf3DButtonLayer> _buttons;
        /// <summary>
        /// Backing value for Alpha; 0 until first assigned.
        /// </summary>
        private float _alpha;


        public Wpf3DMousepadDeviceView(Wpf3DDeviceImagePool imagePool, Device3DMousepadDeviceRenderModel model, Viewport3D viewPort)
            : base(model, viewPort)
        {
            _model3DGroup = new Model3DGroup();

            var basePath = model.BasePath;

            _leds = new Dictionary<int, Wpf3DLedLayer>();
            _buttons = new Dictionary<int, Wpf3DButtonLayer>();

            _backgroundLayer = new Wpf3DCrossFadeLayer(
                _renderModel.Width, _renderModel.Height, 
                imagePool.FetchEntity(basePath, model.BaseLayer),
                imagePool.FetchEntity(basePath, model.MonochromeLayer), 
                1.0f, 0, 0, GeometryBaseScale);
            _backgroundLayer.AddToGroup(_model3DGroup);
            // Starts in the background position, the same arrangement LEDLit selects.
            _backgroundLayer.SetToBackground();
            

            _buttonOutlineLayer = new Wpf3DFadeLayer(
                _renderModel.Width, _renderModel.Height,
                imagePool.FetchEntity(basePath, model.KeyAssignmentOutline), 
                1.0f, 0f, 0, 0, GeometryBaseScale);
            _buttonOutlineLayer.AddToGroup(_model3DGroup);
            // Hidden until KeyAssignment or Disconnected mode shows it.
            _buttonOutlineLayer.SetInvisible();

            foreach (var led in model.LEDLayers)
            {
                var led3DLayer = new Wpf3DLedLayer(_renderModel.Width, _renderModel.Height,
                    imagePool.FetchEntity(basePath, led.Layer), 1.0f, led.PosX, led.PosY, GeometryBaseScale);
                // Dictionary.Add throws ArgumentException on a repeated ID, so LED IDs in the
                // model must be unique; the same holds for buttons below.
                _leds.Add(led.ID, led3DLayer);
                led3DLayer.AddToGroup(_model3DGroup);
            }

            foreach (var button in model.ButtonLayers)
            {
                var button3DLayer = new Wpf3DButtonLayer(_renderModel.Width, _renderModel.Height, 0.0f, 0.0f, 
                    imagePool.FetchEntity(basePath, button.SingleOutline), 
                    imagePool.FetchEntity(basePath, button.FilledOutline),  
                    button.PosX, button.PosY, _model3DGroup, GeometryBaseScale);
                _buttons.Add(button.ID, button3DLayer);
            }

            // All buttons start hidden; no render mode in this class changes them again.
            SetAllButtonsState(DeviceButtonState.Invisible, DeviceButtonState.Invisible);

            // Connects the finished group to the visual supplied by the base class.
            ModelVisual3D.Content = _model3DGroup;
        }


        /// <summary>
        /// Shared alpha for the background and LEDs only; the outline and buttons are not affected.
        /// </summary>
        private void SetAlpha(float alpha)
        {

            _backgroundLayer.Alpha = alpha;

            foreach (var led in _leds.Values)
            {
                led.Alpha = alpha;
            }
        }


        //TESTING
        public void TestColorizeLED()
        {

            // Colors alternate by enumeration position in the dictionary, not by LED ID.
            int index = 0;
            foreach (var led in _leds.Values)
            {
                if (index % 2 == 0)
                {
                    led.LEDColor = Color.FromArgb(255, 0, 255, 255);
                }
                else
                {
                    led.LEDColor = Color.FromArgb(255, 255, 0, 255);
                }

                index += 1;
            }
        }


        /// <summary>
        /// Sets one button's normal and hover states; an unknown ID does nothing.
        /// </summary>
        public override void SetButtonState(int ID, DeviceButtonState normalState, DeviceButtonState mouseOverState)
        {
            if (_buttons.ContainsKey(ID))
            {
                _buttons[ID].SetState(normalState, mouseOverState);
            }
        }


        /// <summary>
        /// Returns the first button ID, in dictionary enumeration order, whose CheckMouse reports a
        /// hit, or -1. Later buttons are not checked once one hits.
        /// </summary>
        public override int GetMouseOverButtonID()
        {

            // Recomputed on every call, so moving or transforming the visual is taken into
            // account; it requires the viewport to be an ancestor, or WPF throws
            // InvalidOperationException.
            var transform = ModelVisual3D.TransformToAncestor(_viewPortRef);
            var mouseOffsetInBox = CalculatMouseInBoxCoords(transform);

            // A negative X means the mouse is outside the device box, and no button is tested.
            if (mouseOffsetInBox.X >= 0)
            {
                foreach (var buttonID in _buttons.Keys)
                {
                    // Truncating casts: an offset of 8.9, 3.1 is tested as 8, 3.
                    if (_buttons[buttonID].CheckMouse((int)mouseOffsetInBox.X, (int)mouseOffsetInBox.Y))
                    {
                        return buttonID;
                    }
                }
            }

            return -1;
        }


        /// <summary>
        /// Gives every button the same normal and hover state.
        /// </summary>
        public override void SetAllButtonsState(DeviceButtonState normalState, DeviceButtonState mouseOverState)
        {
            foreach (var button in _buttons.Values)
            {
                button.SetState(normalState, mouseOverState);
            }
        }


        /// <summary>
        /// The smooth branch starts fades for UpdateFade to finish; the immediate branch sets
        /// visibility directly. No mode here changes button states, so buttons keep whatever the
        /// caller last set, including while Disconnected. KeyAssignmentLoaded does nothing in
        /// either branch.
        /// </summary>
        public override void SetRenderModeState(DeviceRenderModeState renderModeState, bool smoothTransition)
        {
            if (smoothTransition)
            {
                switch (renderModeState)
                {
                    case DeviceRenderModeState.Neutral:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeOut();
                        }
                        // The background is faded in before being moved to the foreground and
                        // lightened, so it also recovers from the faded-out Disconnected state.
                        _backgroundLayer.FadeIn();
                        _backgroundLayer.FadeToForeground();
                        _backgroundLayer.FadeForegroundToLight();
                        _buttonOutlineLayer.FadeOut();
                        break;
                    case DeviceRenderModeState.KeyAssignment:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeOut();
                        }
                        _backgroundLayer.FadeIn();
                        _backgroundLayer.FadeToForeground();
                        // KeyAssignment follows Neutral's foreground move but fades toward dark,
                        // and brings the outline in.
                        _backgroundLayer.FadeForegroundToDark();
                        _buttonOutlineLayer.FadeIn();
                        break;
                    case DeviceRenderModeState.LEDLit:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeIn();
                        }
                        _backgroundLayer.FadeIn();
                        // LEDLit fades the LEDs in and sends the background layer behind them.
                        _backgroundLayer.FadeToBackground();
                        _buttonOutlineLayer.FadeOut();
                        break;
                    case DeviceRenderModeState.Disconnected:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeOut();
                        }
                        // Disconnected hides the background and the LEDs, leaving only the
                        // outline.
                        _backgroundLayer.FadeOut();
                        _buttonOutlineLayer.FadeIn();
                        break;
                    case DeviceRenderModeState.KeyAssignmentLoaded:
                        break;
                }
            }
            else
            {
                switch (renderModeState)
                {
                    case DeviceRenderModeState.Neutral:
                        foreach (var led in _leds.Values)
                        {
                            // In the immediate branch each LED is switched on or off directly
                            // rather than faded.
                            led.SetInvisible();
                        }
                        _backgroundLayer.SetVisible();
                        _backgroundLayer.SetToForeground();
                        _backgroundLayer.SetForegroundDark(false);
                        _buttonOutlineLayer.SetInvisible();
                        break;
                    case DeviceRenderModeState.KeyAssignment:
                        foreach (var led in _leds.Values)
                        {
                            led.SetInvisible();
                        }
                        _backgroundLayer.SetVisible();
                        _backgroundLayer.SetToForeground();
                        // Immediate equivalent of FadeForegroundToDark.
                        _backgroundLayer.SetForegroundDark(true);
                        _buttonOutlineLayer.SetVisible();
                        break;
                    case DeviceRenderModeState.LEDLit:
                        foreach (var led in _leds.Values)
                        {
                            led.SetVisible();
                        }
                        _backgroundLayer.SetVisible();
                        _backgroundLayer.SetToBackground();
                        _buttonOutlineLayer.SetInvisible();
                        break;
                    case DeviceRenderModeState.Disconnected:
                        foreach (var led in _leds.Values)
                        {
                            led.SetInvisible();
                        }
                        _backgroundLayer.SetInvisible();
                        _buttonOutlineLayer.SetVisible();
                        break;
                    case DeviceRenderModeState.KeyAssignmentLoaded:
                        break;
                }
            }
        }


        /// <summary>
        /// Calls CheckMouse on every button and ignores the results, unlike GetMouseOverButtonID,
        /// which stops at the first hit; skipped while the mouse is outside the box.
        /// </summary>
        public override void CompareMouse()
        {

            var transform = ModelVisual3D.TransformToAncestor(_viewPortRef);
            var mouseOffsetInBox = CalculatMouseInBoxCoords(transform);

            if (mouseOffsetInBox.X >= 0)
            {
                foreach (var button in _buttons.Values)
                {
                    button.CheckMouse((int)mouseOffsetInBox.X, (int)mouseOffsetInBox.Y);
                }
            }
        }


        public override float Alpha
        {
            get { return _alpha; }
            // Stores the value, then applies it to the background and every LED via SetAlpha.
            set
            {
                _alpha = value;
                SetAlpha(_alpha);
            }
        }


        /// <summary>
        /// Advances each LED, the background and the outline by deltaTime and returns whether any
        /// reported a change. Separate ifs keep every layer advancing even after one returns true.
        /// Buttons are not part of this update.
        /// </summary>
        public override bool UpdateFade(float deltaTime)
        {

            var updated = false;

            foreach (var led in _leds.Values)
            {
                if (led.UpdateFade(deltaTime))
                {
                    updated = true;
                }
            }

            if (_backgroundLayer.UpdateFade(deltaTime))
            {
                updated = true;
            }


            if (_buttonOutlineLayer.UpdateFade(deltaTime))
            {
                updated = true;
            }

            return updated;
        }


        /// <summary>
        /// Unknown IDs are ignored. A smooth change calls FadeToColor and returns; otherwise
        /// LEDColor is assigned directly.
        /// </summary>
        public override void SetLEDColor(int ID, Color color, bool smoothTransition)
        {
            if (_leds.ContainsKey(ID))
            {
                if (smoothTransition)
                {
                    _leds[ID].FadeToColor(color);
                    return;
                }

                _leds[ID].LEDColor = color;
            }
        }
    }
}
