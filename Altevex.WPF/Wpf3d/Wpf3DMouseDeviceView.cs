/*
 * Renders a mouse in a WPF 3D viewport as a stack of textured layers, and drives those layers
 * through render modes, hover checks and LED colors. The constructor fetches every image from the
 * image pool and builds one Model3DGroup. The group holds a cross-fading background, a
 * key-assignment outline, one layer per LED and one per button, and is then assigned to
 * ModelVisual3D. SetRenderModeState only starts or snaps layer transitions, so a caller must keep
 * calling UpdateFade with elapsed time, which reports whether any layer changed. Hover checks
 * recompute the mouse position in the model's box coordinates on every call.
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
    public class Wpf3DMouseDeviceView : Wpf3DDeviceViewBase, IWpf3DDeviceView
    {
        /// <summary>
        /// Container for every layer of this view; button layers are handed it in their constructor
        /// instead of calling AddToGroup afterwards.
        /// </summary>
        private readonly Model3DGroup _model3DGroup;
        /// <summary>
        /// Cross-fades between the base image and the monochrome image; render modes switch its
        /// foreground/background position and its light/dark foreground.
        /// </summary>
        private readonly Wpf3DCrossFadeLayer _backgroundLayer;
        private readonly Wpf3DFadeLayer _buttonOutlineLayer;
        /// <summary>
        /// LED and button layers keyed by the IDs from the render model; SetLEDColor and
        /// SetButtonState look up by these keys.
        /// </summary>
        private readonly Dictionary<int, Wpf3DLedLayer> _leds;
        private readonly Dictionary<int, Wpf3DButtonLayer> _buttons;
        /// <summary>
        /// Last value assigned through Alpha; it reads 0 until the property is first set.
        /// </summary>
        private float _alpha;


        public Wpf3DMouseDeviceView(Wpf3DDeviceImagePool imagePool, Device3DMouseDeviceRenderModel model, Viewport3D viewPort)
            : base(model, viewPort)
        {
            _model3DGroup = new Model3DGroup();

            var basePath = model.BasePath;

            _leds = new Dictionary<int, Wpf3DLedLayer>();
            _buttons = new Dictionary<int, Wpf3DButtonLayer>();

            // The background is built first and starts in its background position, the same
            // arrangement LEDLit mode selects.
            _backgroundLayer = new Wpf3DCrossFadeLayer(_renderModel.Width, _renderModel.Height, imagePool.FetchEntity(basePath, model.BaseLayer), imagePool.FetchEntity(basePath, model.MonochromeLayer), 1.0f, 0, 0, GeometryBaseScale);
            _backgroundLayer.AddToGroup(_model3DGroup);
            _backgroundLayer.SetToBackground();

            _buttonOutlineLayer = new Wpf3DFadeLayer(_renderModel.Width, _renderModel.Height, imagePool.FetchEntity(basePath, model.KeyAssignmentOutline), 1.0f, 0f, 0, 0, GeometryBaseScale);
            _buttonOutlineLayer.AddToGroup(_model3DGroup);
            // The outline starts hidden; only KeyAssignment and Disconnected modes show it.
            _buttonOutlineLayer.SetInvisible();

            foreach (var led in model.LEDLayers)
            {
                var led3DLayer = new Wpf3DLedLayer(_renderModel.Width, _renderModel.Height, imagePool.FetchEntity(basePath, led.Layer), 1.0f, led.PosX, led.PosY, GeometryBaseScale);
                // Dictionary.Add throws ArgumentException when two LED entries share an ID, so LED
                // IDs in the render model must be unique.
                _leds.Add(led.ID, led3DLayer);
                led3DLayer.AddToGroup(_model3DGroup);
            }

            foreach (var button in model.ButtonLayers)
            {
                var button3DLayer = new Wpf3DButtonLayer(_renderModel.Width, _renderModel.Height, 0.0f, 0.0f, imagePool.FetchEntity(basePath, button.SingleOutline), imagePool.FetchEntity(basePath, button.FilledOutline), button.PosX, button.PosY, _model3DGroup, GeometryBaseScale);
                // Same uniqueness rule for button IDs as for LEDs.
                _buttons.Add(button.ID, button3DLayer);
            }

            // Hides every button, so none shows an outline until a mode change or a caller sets
            // button states.
            SetAllButtonsState(DeviceButtonState.Invisible, DeviceButtonState.Invisible);

            // Attaches the finished group to the visual exposed by the base class, so every layer
            // appears through this one model.
            ModelVisual3D.Content = _model3DGroup;
        }


        /// <summary>
        /// Applies one alpha to the background and every LED; the outline and button layers keep
        /// their own values.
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

            // Alternates between two opaque colors by position in the dictionary's enumeration
            // order, so the colors follow that order and not the LED IDs.
            int index = 0;
            foreach (var led in _leds.Values)
            {
                if (index % 2 == 0)
                {
                    led.LEDColor = Color.FromArgb(255, 0, 255, 255);
                } else
                {
                    led.LEDColor = Color.FromArgb(255, 255, 0, 255);
                }
                
                index += 1;
            }
        }



        public override void SetButtonState(int ID, DeviceButtonState normalState, DeviceButtonState mouseOverState)
        {
            // Unknown IDs are ignored rather than throwing.
            if (_buttons.ContainsKey(ID))
            {
                _buttons[ID].SetState(normalState, mouseOverState);
            }
        }


        /// <summary>
        /// Returns the ID of the first button, in dictionary enumeration order, whose CheckMouse
        /// reports a hit. Returns -1 when no button reports a hit or the mouse is outside the box.
        /// Buttons after a hit are not checked in this call.
        /// </summary>
        public override int GetMouseOverButtonID()
        {

            // TransformToAncestor requires the viewport to be an ancestor of this visual; WPF
            // throws InvalidOperationException otherwise.
            var transform = ModelVisual3D.TransformToAncestor(_viewPortRef);
            var mouseOffsetInBox = CalculatMouseInBoxCoords(transform);

            // A negative X from CalculatMouseInBoxCoords counts as the mouse being outside the
            // device, and then no button is tested.
            if (mouseOffsetInBox.X >= 0)
            {
                foreach (var buttonID in _buttons.Keys)
                {
                    // The casts truncate toward zero, so an offset of 12.7, 40.2 is tested as 12,
                    // 40.
                    if (_buttons[buttonID].CheckMouse((int)mouseOffsetInBox.X, (int)mouseOffsetInBox.Y))
                    {
                        return buttonID;
                    }
                }
            }

            return -1;
        }


        /// <summary>
        /// Gives every button the same pair; the constructor and three render modes pass Invisible
        /// twice to hide all buttons.
        /// </summary>
        public override void SetAllButtonsState(DeviceButtonState normalState, DeviceButtonState mouseOverState)
        {
            foreach (var button in _buttons.Values)
            {
                button.SetState(normalState, mouseOverState);
            }
        }


        /// <summary>
        /// The smooth branch only starts fades, which later UpdateFade calls carry out; the other
        /// branch sets target states directly. KeyAssignment leaves button states alone so callers
        /// can set them per button. Neutral, LEDLit and Disconnected hide all buttons.
        /// KeyAssignmentLoaded does nothing in either branch.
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
                        _backgroundLayer.FadeIn();
                        _backgroundLayer.FadeToForeground();
                        // Neutral brings the background to the foreground and fades it toward
                        // light, while KeyAssignment below does the same toward dark.
                        _backgroundLayer.FadeForegroundToLight();
                        _buttonOutlineLayer.FadeOut();
                        SetAllButtonsState(DeviceButtonState.Invisible, DeviceButtonState.Invisible);
                        break;
                    case DeviceRenderModeState.KeyAssignment:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeOut();
                        }
                        _backgroundLayer.FadeIn();
                        _backgroundLayer.FadeToForeground();
                        _backgroundLayer.FadeForegroundToDark();
                        _buttonOutlineLayer.FadeIn();
                        break;
                    case DeviceRenderModeState.LEDLit:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeIn();
                        }
                        _backgroundLayer.FadeIn();
                        // LEDLit fades the LEDs in and moves the background layer behind them.
                        _backgroundLayer.FadeToBackground();
                        _buttonOutlineLayer.FadeOut();
                        SetAllButtonsState(DeviceButtonState.Invisible, DeviceButtonState.Invisible);
                        break;
                    case DeviceRenderModeState.Disconnected:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeOut();
                        }
                        // Disconnected fades the whole background out, so only the outline, fading
                        // in, remains.
                        _backgroundLayer.FadeOut();
                        _buttonOutlineLayer.FadeIn();
                        SetAllButtonsState(DeviceButtonState.Invisible, DeviceButtonState.Invisible);
                        break;
                    case DeviceRenderModeState.KeyAssignmentLoaded:
                        break;
                }
            } else
            {
                switch (renderModeState)
                {
                    case DeviceRenderModeState.Neutral:
                        foreach (var led in _leds.Values)
                        {
                            led.SetInvisible();
                        }
                        _backgroundLayer.SetVisible();
                        _backgroundLayer.SetToForeground();
                        // Immediate counterpart of FadeForegroundToLight in the smooth branch.
                        _backgroundLayer.SetForegroundDark(false);
                        _buttonOutlineLayer.SetInvisible();
                        SetAllButtonsState(DeviceButtonState.Invisible, DeviceButtonState.Invisible);
                        break;
                    case DeviceRenderModeState.KeyAssignment:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeOut();
                        }
                        _backgroundLayer.SetVisible();
                        _backgroundLayer.SetToForeground();
                        _backgroundLayer.SetForegroundDark(true);
                        _buttonOutlineLayer.SetVisible();
                        break;
                    case DeviceRenderModeState.LEDLit:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeIn();
                        }
                        _backgroundLayer.SetVisible();
                        _backgroundLayer.SetToBackground();
                        _buttonOutlineLayer.SetInvisible();
                        SetAllButtonsState(DeviceButtonState.Invisible, DeviceButtonState.Invisible);
                        break;
                    case DeviceRenderModeState.Disconnected:
                        foreach (var led in _leds.Values)
                        {
                            led.SetInvisible();
                        }
                        _backgroundLayer.SetInvisible();
                        _buttonOutlineLayer.SetVisible();
                        SetAllButtonsState(DeviceButtonState.Invisible, DeviceButtonState.Invisible);
                        break;
                    case DeviceRenderModeState.KeyAssignmentLoaded:
                        break;
                }
            }
        }


        /// <summary>
        /// Runs CheckMouse on every button and discards the results, unlike GetMouseOverButtonID,
        /// which stops at the first hit; nothing is checked while the mouse is outside the box.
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
            // Stores the value and pushes it to the background and LED layers through SetAlpha.
            set
            {
                _alpha = value;
                SetAlpha(_alpha);
            }
        }


        /// <summary>
        /// Advances each LED, the background and the outline by deltaTime and returns true if any
        /// of them reported a change. Every layer is updated even after one reports a change; a
        /// short-circuiting || would leave the later layers unadvanced for that frame. Button
        /// layers are not advanced here.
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
        /// Unknown IDs are ignored. A smooth change passes the target color to FadeToColor and
        /// returns early; otherwise the color is set at once.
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
