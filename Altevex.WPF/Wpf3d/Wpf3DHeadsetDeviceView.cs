/*
 * Builds and drives a WPF 3D view of a headset from a render model, with images fetched through
 * the image pool. It keeps three child groups: an on-wheel image; an interactive set of
 * background, wireframe outline, LEDs and buttons; and an optional rotate sprite-sheet animation.
 * SetAnimationModeState swaps which group hangs under the root group. SetRenderModeState starts
 * fades or instant visibility changes on the interactive layers, and UpdateFade advances those
 * fades by a time step. Mouse queries map the pointer into box coordinates through the transform
 * to the viewport and hand them to each button layer.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Altevex.WPF.Wpf3d.Model;
using Altevex.WPF.Wpf3d.RenderDevice;
using Altevex.WPF.Wpf3d.RenderDevice.RenderLayers;

namespace Altevex.WPF.Wpf3d
{
    public class Wpf3DHeadsetDeviceView : Wpf3DDeviceViewBase, IWpf3DDeviceView
    {
        /// <summary>
        /// Root group assigned to ModelVisual3D.Content; only its list of children changes after
        /// construction, holding the group chosen by the current animation mode.
        /// </summary>
        private readonly Model3DGroup _model3DGroup;
        private readonly Model3DGroup _onWheel3DGroup;
        private readonly Model3DGroup _interactive3DGroup;
        /// <summary>
        /// Stays empty when the model has no rotate animation frames, so the fly-animation mode
        /// then shows nothing.
        /// </summary>
        private readonly Model3DGroup _animation3DGroup;

        /// <summary>
        /// Not touched by SetAlpha or UpdateFade, so its look is fixed once built.
        /// </summary>
        private readonly Wpf3DFadeLayer _onWheelLayer;

        private readonly Wpf3DFadeLayer _backgroundLayer;
        private readonly Wpf3DFadeLayer _buttonOutlineLayer;
        /// <summary>
        /// Keyed by the model's LED ID; a duplicate ID in the model makes Dictionary.Add throw
        /// during construction.
        /// </summary>
        private readonly Dictionary<int, Wpf3DLedLayer> _leds;
        /// <summary>
        /// Keyed by the model's button ID, with the same rule on duplicates as the LEDs; lookups by
        /// an unknown ID are ignored by the setters below.
        /// </summary>
        private readonly Dictionary<int, Wpf3DButtonLayer> _buttons;

        private readonly Wpf3DSpriteSheetLayer _wpf3DSpriteSheetLayer;

        /// <summary>
        /// Last value given through Alpha; it reaches the background, LEDs and button faders but
        /// not the outline or on-wheel layers.
        /// </summary>
        private float _alpha;

        /// <summary>
        /// Written by SetAnimationModeState and read only by its switch.
        /// </summary>
        private DeviceAnimationState _currentAnimationModeState;

        public Wpf3DHeadsetDeviceView(Wpf3DDeviceImagePool imagePool, Device3DHeadsetDeviceRenderModel model, System.Windows.Controls.Viewport3D viewPort) : base(model, viewPort)
        {
            // Every image fetched below is looked up relative to this base path.
            var imageLocations = model.BasePath;

            // Initialize the 3D elements 
            _model3DGroup = new Model3DGroup();

            _onWheel3DGroup = new Model3DGroup();

            var onWheelLayerEntity = imagePool.FetchEntity(imageLocations, model.OnWheelLayer);
            // The layer is sized from its own bitmap's pixel width and height, unlike the LED
            // layers below.
            _onWheelLayer = new Wpf3DFadeLayer(onWheelLayerEntity.BitmapImage.PixelWidth, onWheelLayerEntity.BitmapImage.PixelHeight, onWheelLayerEntity, 1.0f, 0.0f, 0, 0, GeometryBaseScale);
            _onWheelLayer.AddToGroup(_onWheel3DGroup);

            _interactive3DGroup = new Model3DGroup();
            
            _leds = new Dictionary<int, Wpf3DLedLayer>();
            _buttons = new Dictionary<int, Wpf3DButtonLayer>();

            var backgroundLayerEntity = imagePool.FetchEntity(imageLocations, model.BaseLayer);
            _backgroundLayer = new Wpf3DFadeLayer(backgroundLayerEntity.BitmapImage.PixelWidth, backgroundLayerEntity.BitmapImage.PixelHeight, backgroundLayerEntity, 1.0f, 0.0f, 0, 0, GeometryBaseScale);
            _backgroundLayer.AddToGroup(_interactive3DGroup);

            var wireframeEntity = imagePool.FetchEntity(imageLocations, model.WireframeLayer);
            _buttonOutlineLayer = new Wpf3DFadeLayer(wireframeEntity.BitmapImage.PixelWidth, wireframeEntity.BitmapImage.PixelHeight, wireframeEntity, 1.0f, 1.6f, -200, 0, GeometryBaseScale);
            _buttonOutlineLayer.AddToGroup(_interactive3DGroup);
            // Added to the group but hidden at once, so the wireframe appears only after a render
            // mode fades it in or sets it visible.
            _buttonOutlineLayer.SetInvisible();
            
            foreach (var led in model.LEDLayers)
            {
                // LED layers take the background bitmap's pixel size rather than their own
                // image's, and are placed at the LED's model position.
                var ledLayer = new Wpf3DLedLayer(backgroundLayerEntity.BitmapImage.PixelWidth,
                                                          backgroundLayerEntity.BitmapImage.PixelHeight,
                                                          imagePool.FetchEntity(imageLocations, led.Layer),
                                                          1.0f,
                                                          led.PosX,
                                                          led.PosY,
                                                          GeometryBaseScale);
                // Each LED layer goes into the interactive group in model order, after the
                // background and outline.
                _leds.Add(led.ID, ledLayer);
                ledLayer.AddToGroup(_interactive3DGroup);
            }

            foreach (var button in model.ButtonLayers)
            {
                // Button layers are sized from the base class's render model dimensions and get
                // the interactive group itself, so they add their own geometry instead of calling
                // AddToGroup here.
                var buttonLayer = new Wpf3DButtonLayer(_renderModel.Width, _renderModel.Height, 1.0f, 2.0f,
                                                       imagePool.FetchEntity(imageLocations, button.SingleOutline),
                                                       imagePool.FetchEntity(imageLocations, button.FilledOutline),
                                                       button.PosX,
                                                       button.PosY,
                                                       _interactive3DGroup,
                                                       GeometryBaseScale);
                _buttons.Add(button.ID, buttonLayer);
            }
            // Runs after every button exists, so each one starts hidden in both normal and
            // mouse-over states.
            SetAllButtonsState(DeviceButtonState.Invisible, DeviceButtonState.Invisible); // force buttons invisible

            _animation3DGroup = new Model3DGroup();

            _wpf3DSpriteSheetLayer = null;
            // The sprite-sheet layer is created only when the animation exists and has at least
            // one frame; otherwise the field stays null and SetFlyAnimationProgress does nothing.
            if (model.RotateAnimation != null && model.RotateAnimation.Frames != null && model.RotateAnimation.Frames.Count > 0)
            {
                _wpf3DSpriteSheetLayer = new Wpf3DSpriteSheetLayer(model.RotateAnimation.Width, model.RotateAnimation.Height, model.RotateAnimation.Scale, imagePool.FetchEntity(imageLocations, model.RotateAnimation.Filename),model.RotateAnimation.Frames, GeometryBaseScale);
                _wpf3DSpriteSheetLayer.AddToGroup(_animation3DGroup);
            }
            
            // build the initial model
            _model3DGroup.Children.Add(_onWheel3DGroup);
            ModelVisual3D.Content = _model3DGroup;
        }

        /// <summary>
        /// Applies one alpha to the background, every LED and every button fader; the outline,
        /// on-wheel and sprite-sheet layers keep their own.
        /// </summary>
        private void SetAlpha(float alpha)
        {
            _backgroundLayer.Alpha = alpha;
            foreach (var led in _leds.Values)
            {
                led.Alpha = alpha;
            }
            foreach (var button in _buttons.Values)
            {
                button.Fader.Alpha = alpha;
            }
        }
        
        /// <summary>
        /// Colors LEDs alternately by the dictionary's enumeration order: the 1st, 3rd and so on
        /// get (255, 0, 255, 255), and the 2nd, 4th and so on get (255, 255, 0, 255).
        /// </summary>
        public void TestColorizeLED()
        {
            int i = 0;
            foreach (var led in _leds.Values)
            {
                if (i % 2 == 0)
                    led.LEDColor = Color.FromArgb(255, 0, 255, 255);
                else
                    led.LEDColor = Color.FromArgb(255, 255, 0, 255);
                i++;
            }
        }

        public override void SetFlyAnimationProgress(float progress)
        {
            if (_wpf3DSpriteSheetLayer != null)
            {
                // Progress runs the frames backwards: progress 0 selects relative frame 1.0,
                // progress 1 selects 0.0, and 0.25 selects 0.75.
                _wpf3DSpriteSheetLayer.SetToRelativeFrame(1.0f - progress);
            }
        }

        /// <summary>
        /// Each case leaves exactly one of the three groups attached. The Contains checks make
        /// repeated calls harmless and keep a group from being added twice, which Model3DCollection
        /// would otherwise accept as a duplicate child.
        /// </summary>
        public override void SetAnimationModeState(DeviceAnimationState animationModeState)
        {
            _currentAnimationModeState = animationModeState;
            switch (_currentAnimationModeState)
            {
                case DeviceAnimationState.FlyUpDownAnimation:
                    if (_model3DGroup.Children.Contains(_interactive3DGroup))
                    {
                        _model3DGroup.Children.Remove(_interactive3DGroup);
                    }
                    if (!_model3DGroup.Children.Contains(_animation3DGroup))
                    {
                        _model3DGroup.Children.Add(_animation3DGroup);
                    }

                    if (_model3DGroup.Children.Contains(_onWheel3DGroup))
                    {
                        _model3DGroup.Children.Remove(_onWheel3DGroup);
                    }
                    break;
                case DeviceAnimationState.Interactive:
                    if (!_model3DGroup.Children.Contains(_interactive3DGroup))
                    {
                        _model3DGroup.Children.Add(_interactive3DGroup);
                    }
                    if (_model3DGroup.Children.Contains(_animation3DGroup))
                    {
                        _model3DGroup.Children.Remove(_animation3DGroup);
                    }

                    if (_model3DGroup.Children.Contains(_onWheel3DGroup))
                    {
                        _model3DGroup.Children.Remove(_onWheel3DGroup);
                    }
                    break;
                case DeviceAnimationState.OnWheel:
                    if (_model3DGroup.Children.Contains(_interactive3DGroup))
                    {
                        _model3DGroup.Children.Remove(_interactive3DGroup);
                    }

                    if (!_model3DGroup.Children.Contains(_onWheel3DGroup))
                    {
                        _model3DGroup.Children.Add(_onWheel3DGroup);
                    }

                    if (_model3DGroup.Children.Contains(_animation3DGroup))
                    {
                        _model3DGroup.Children.Remove(_animation3DGroup);
                    }
                    break;
            }
        }

        /// <summary>
        /// An ID with no button layer is silently ignored.
        /// </summary>
        public override void SetButtonState(int ID, DeviceButtonState normalState, DeviceButtonState mouseOverState)
        {
            if (_buttons.ContainsKey(ID))
            {
                _buttons[ID].SetState(normalState, mouseOverState);
            }
        }

        /// <summary>
        /// Returns the ID of the first button, in dictionary enumeration order, whose CheckMouse
        /// reports a hit, or -1. A negative X from the box-coordinate calculation means the pointer
        /// is outside, and then no button is asked.
        /// </summary>
        public override int GetMouseOverButtonID()
        {
            var transformFromModelToViewPort = ModelVisual3D.TransformToAncestor(_viewPortRef);

            var result = CalculatMouseInBoxCoords(transformFromModelToViewPort);

            if (result.X >= 0)
            {
                foreach (var key in _buttons.Keys)
                {
                    // Coordinates are truncated to int, so 12.9 becomes 12; the loop stops at the
                    // first hit, so later buttons are not checked.
                    if (_buttons[key].CheckMouse((int)result.X, (int)result.Y))
                        return key;
                }
            }

            return -1;
        }
        
        /// <summary>
        /// Sets the same pair of states on every button; the constructor and several render-mode
        /// cases use it with Invisible twice to hide all buttons.
        /// </summary>
        public override void SetAllButtonsState(DeviceButtonState normalState, DeviceButtonState mouseOverState)
        {
            foreach (var button in _buttons.Values)
            {
                button.SetState(normalState, mouseOverState);
            }
        }

        /// <summary>
        /// The smooth branch fades background, outline and buttons too; the instant branch only
        /// touches LEDs, and shows the background again in Neutral and LEDLit. Except in
        /// Disconnected, an instant switch leaves outline and buttons as they were.
        /// </summary>
        public override void SetRenderModeState(DeviceRenderModeState renderModeState, bool smoothTransition)
        {
            if (smoothTransition)
            {
                switch (renderModeState)
                {
                    // LEDs fade out while the background fades in; the outline is hidden at once
                    // rather than faded.
                    case DeviceRenderModeState.Neutral:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeOut();
                        }
                        
                        _backgroundLayer.FadeIn();
                        _buttonOutlineLayer.SetInvisible();

                        SetAllButtonsState(DeviceButtonState.Invisible, DeviceButtonState.Invisible); // force buttons invisible
                        break;
                                
                    // The only smooth case that does not reset button states; it just fades their
                    // faders in, so any states set earlier through SetButtonState remain.
                    case DeviceRenderModeState.KeyAssignment:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeOut();
                        }
                        foreach (var button in _buttons.Values)
                        {
                            button.Fader.FadeIn();
                        }

                        _backgroundLayer.FadeOut();
                        _buttonOutlineLayer.FadeIn();
                        break;
                                
                    // Same as Neutral except the LEDs fade in instead of out.
                    case DeviceRenderModeState.LEDLit:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeIn();
                        }
                        
                        _backgroundLayer.FadeIn();
                        _buttonOutlineLayer.SetInvisible();

                        SetAllButtonsState(DeviceButtonState.Invisible, DeviceButtonState.Invisible); // force buttons invisible
                        break;

                    // The outline fades in over a fading-out background, with LEDs faded out and
                    // buttons hidden.
                    case DeviceRenderModeState.Disconnected:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeOut();
                        }
                        
                        _buttonOutlineLayer.FadeIn();
                        _backgroundLayer.FadeOut();
                        SetAllButtonsState(DeviceButtonState.Invisible, DeviceButtonState.Invisible); // force buttons invisible
                        break;
                            
                    // KeyAssignmentLoaded changes nothing in either branch.
                    case DeviceRenderModeState.KeyAssignmentLoaded:
                        break;
                }
            }
            else
            {
                switch (renderModeState)
                {
                    // LEDs vanish at once instead of fading, and the background is shown at full
                    // visibility.
                    case DeviceRenderModeState.Neutral:
                        foreach (var led in _leds.Values)
                        {
                            led.SetInvisible();
                        }
                        _backgroundLayer.SetVisible();
                        break;

                    // Even on the instant path the LEDs get FadeOut rather than SetInvisible, so
                    // their change still advances through UpdateFade while the background stays as
                    // it was.
                    case DeviceRenderModeState.KeyAssignment:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeOut();
                        }
                        break;
                                
                    // LEDs still fade in here, matching the smooth branch, while the background is
                    // shown at once.
                    case DeviceRenderModeState.LEDLit:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeIn();
                        }
                        _backgroundLayer.SetVisible();
                        break;
                               
                    // The only instant case that touches the outline and buttons, mirroring the
                    // smooth Disconnected case with immediate visibility.
                    case DeviceRenderModeState.Disconnected:
                        foreach (var led in _leds.Values)
                        {
                            led.SetInvisible();
                        }
                        _buttonOutlineLayer.SetVisible();
                        _backgroundLayer.SetInvisible();
                        SetAllButtonsState(DeviceButtonState.Invisible, DeviceButtonState.Invisible); // force buttons invisible
                        break;
                    
                    case DeviceRenderModeState.KeyAssignmentLoaded:
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike GetMouseOverButtonID, this hands the pointer position to every button, ignores
        /// the results and does not stop at a hit.
        /// </summary>
        public override void CompareMouse()
        {
            var transformFromModelToViewPort = ModelVisual3D.TransformToAncestor(_viewPortRef);

            var result = CalculatMouseInBoxCoords(transformFromModelToViewPort);

            if (result.X >= 0)
            {
                foreach (var button in _buttons.Values)
                {
                    button.CheckMouse((int)result.X, (int)result.Y);
                }
            }
        }

        /// <summary>
        /// Setting pushes the value to the layers through SetAlpha, so reading it back returns the
        /// value last set, not values the layers may have changed since.
        /// </summary>
        public override float Alpha
        {
            get { return _alpha; }
            set
            {
                _alpha = value;
                SetAlpha(_alpha);
            }
        }

        /// <summary>
        /// Advances every LED, button, background and outline fade by the same time step. Each
        /// layer is updated even after one has reported a change, so none is skipped. The on-wheel
        /// and sprite-sheet layers are not advanced here.
        /// </summary>
        public override bool UpdateFade(float deltaTime)
        {
            bool updateSomething = false;
            foreach (var led in _leds.Values)
            {
                if (led.UpdateFade(deltaTime))
                    updateSomething = true;
            }

            foreach (var button in _buttons.Values)
            {
                if (button.UpdateFade(deltaTime))
                    updateSomething = true;
            }

            if (_backgroundLayer.UpdateFade(deltaTime))
                updateSomething = true;
            
            if (_buttonOutlineLayer.UpdateFade(deltaTime))
                updateSomething = true;
            
            // True when at least one layer reported a change during this step.
            return updateSomething;
        }

        /// <summary>
        /// Unknown IDs are ignored; the smooth path calls FadeToColor, while the instant path
        /// assigns LEDColor directly.
        /// </summary>
        public override void SetLEDColor(int ID, Color color, bool smoothTransition)
        {
            if (_leds.ContainsKey(ID))
            {
                if (smoothTransition)
                    _leds[ID].FadeToColor(color);
                else
                    _leds[ID].LEDColor = color;
            }
        }
    }
}
