/*
 * Draws a keyboard from image layers collected in one Model3DGroup: a background that cross-fades
 * between two images, one layer per LED keyed by its ID, and an overlay. Assignment modes,
 * render-mode states, colours and alpha are passed on to those layers, and UpdateFade advances
 * their animations one step per call. CompareMouse tests the mouse against the device and the LED
 * images and stores what it finds in _mouseOverDevice and _mouseOverLEDId, which the two getters
 * only return. SetKeyboardLEDAssignmentMode therefore has to run before CompareMouse is useful,
 * and CompareMouse has to run before those getters are read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Altevex.WPF.Wpf3d.Model;
using Altevex.WPF.Wpf3d.RenderDevice;
using Color = System.Windows.Media.Color;

namespace Altevex.WPF.Wpf3d
{
    /// <summary>
    /// Keyboard view with one flat root group: cross-fading background, LED layers, then overlay on
    /// top, in that add order.
    /// </summary>
    public class Wpf3DKeyboardDeviceView : Wpf3DDeviceViewBase, IWpf3DDeviceView
    {
        /// <summary>
        /// An LED counts as under the mouse only when its alpha at that point exceeds this; with
        /// values 180, 210 and 240 the LED at 240 wins.
        /// </summary>
        private const int MouseOverLedAlphaThreshold = 200;

        /// <summary>
        /// All layers add themselves to this one group, which becomes the content of ModelVisual3D
        /// at the end of the constructor.
        /// </summary>
        private readonly Model3DGroup _model3DGroup;
        private readonly Wpf3DFadeLayer _keyboardOverlayLayer;
        private readonly Wpf3DCrossFadeLayer _backgroundLayer;
        /// <summary>
        /// The key is the LED ID from the render model. The IDs must be unique, because Add throws
        /// on a duplicate and the construction stops there.
        /// </summary>
        private readonly Dictionary<int, Wpf3DKeyboardLedLayer> _leds;
        /// <summary>
        /// Stores the value last given to Alpha. SetAlpha passes it to the background and the LEDs
        /// but not to the overlay.
        /// </summary>
        private float _alpha;

        private KeyboardLEDAssignmentMode _keyboardLEDAssignmentMode;
        /// <summary>
        /// The same list the caller passed, not a copy. Later changes to that list affect
        /// HighlightAreaLEDs and the AreaDragDrop branch of CompareMouse.
        /// </summary>
        private List<int> _AreaLEDIds;

        /// <summary>
        /// -1 means that no LED is under the mouse.
        /// </summary>
        private int _mouseOverLEDId = -1;
        private bool _mouseOverDevice;
        
        public Wpf3DKeyboardDeviceView(Wpf3DDeviceImagePool imagePool, Device3DKeyboardDeviceRenderModel model, System.Windows.Controls.Viewport3D viewPort) : base(model, viewPort)
        {
            // Initialize the 3D elements 
            _model3DGroup = new Model3DGroup();

            var imageLocations = model.BasePath;
            _leds = new Dictionary<int, Wpf3DKeyboardLedLayer>();

            // The light keycap image and the plain background image are the two sides of the
            // cross-fade. Both are fetched from the pool under the model's base path.
            _backgroundLayer = new Wpf3DCrossFadeLayer(_renderModel.Width, _renderModel.Height,
                                                       imagePool.FetchEntity(imageLocations, model.BackgroundLayerLightKeyCaps),
                                                       imagePool.FetchEntity(imageLocations, model.BackgroundLayer),
                                                       1.0f, 0, 0, GeometryBaseScale);
            _backgroundLayer.AddToGroup(_model3DGroup);
            // The layer starts showing its background image, and the Fade/Set calls in
            // SetRenderModeState switch it later.
            _backgroundLayer.SetToBackground();
            
            foreach (var led in model.LEDLayers)
            {
                // Each LED image is placed at the position the render model gives for it.
                var ledLayer = new Wpf3DKeyboardLedLayer(_renderModel.Width, _renderModel.Height,
                                                 imagePool.FetchEntity(imageLocations, led.Layer),
                                                 1.0f,
                                                 led.PosX,
                                                 led.PosY,
                                                 GeometryBaseScale);
                // The layer is registered before it joins the group, so a duplicate ID throws
                // before a second layer is added.
                _leds.Add(led.ID, ledLayer);
                ledLayer.AddToGroup(_model3DGroup);
                // Each LED starts red until SetLEDColor changes it.
                ledLayer.LEDColor = Color.FromArgb(255, 255, 0, 0);
            }
            
            _keyboardOverlayLayer = new Wpf3DFadeLayer(_renderModel.Width, _renderModel.Height,
                                               imagePool.FetchEntity(imageLocations, model.KeyboardOverlayLayer),
                                               1.0f, 0.0f, 0, 0,
                                               GeometryBaseScale);
            _keyboardOverlayLayer.AddToGroup(_model3DGroup);
            // The overlay starts with its light look, as in the Neutral state.
            _keyboardOverlayLayer.SetDark(false);

            // Starts with no assignment mode, so CompareMouse does nothing until a mode is set.
            SetKeyboardLEDAssignmentMode(KeyboardLEDAssignmentMode.None, null, Color.FromArgb(0,0,0,0));

            _mouseOverDevice = false;
            
            // build the initial model
            ModelVisual3D.Content = _model3DGroup;
        }

        /// <summary>
        /// The overlay keeps its own alpha.
        /// </summary>
        private void SetAlpha(float alpha)
        {
            _backgroundLayer.Alpha = alpha;
            foreach (var led in _leds.Values)
            {
                led.Alpha = alpha;
            }
        }

        /// <summary>
        /// The area list is kept by reference and is read again by CompareMouse in AreaDragDrop
        /// mode; Area modes need a non-null list.
        /// </summary>
        public override void SetKeyboardLEDAssignmentMode(KeyboardLEDAssignmentMode keyboardLEDAssignmentMode, List<int> areaLEDIds, Color assignmentColor)
        {
            // save state
            _AreaLEDIds = areaLEDIds;
            _keyboardLEDAssignmentMode = keyboardLEDAssignmentMode;

            // The mode and the list are saved before the switch, so they hold even for a mode that
            // reaches the default case.
            switch (_keyboardLEDAssignmentMode)
            {
                // Every LED gets the SingleKey mode and the same assignment colour.
                case KeyboardLEDAssignmentMode.SingleKey:
                    foreach (var led in _leds.Values)
                    {
                        led.AssignmentMode = Wpf3DKeyboardLedLayer.LEDAssignmentMode.SingleKey;
                        led.ColorAssignmentColor = assignmentColor;
                    }
                    break;
                
                case KeyboardLEDAssignmentMode.Area:
                case KeyboardLEDAssignmentMode.AreaDragDrop:
                    // Area and AreaDragDrop highlight the same way; they differ only in
                    // CompareMouse.
                    HighlightAreaLEDs(areaLEDIds, assignmentColor);
                    break;
                
                // Only the mode is reset. The assignment colours the LEDs hold stay as they are.
                case KeyboardLEDAssignmentMode.None:
                    foreach (var led in _leds.Values)
                    {
                        led.AssignmentMode = Wpf3DKeyboardLedLayer.LEDAssignmentMode.None;
                    }
                    break;
                
                // No layer changes, but the new mode is already saved, so CompareMouse will act on
                // it.
                default:
                    return;
            }
            
        }

        /// <summary>
        /// Reads the saved _AreaLEDIds field rather than the argument; LEDs outside the area are
        /// put in SingleKey mode, not None.
        /// </summary>
        private void HighlightAreaLEDs(List<int> areaLEDIds, Color assignmentColor)
        {
            // For example, with LEDs {1, 2, 3} and the area {2}, LED 2 becomes Area with the
            // colour while 1 and 3 become SingleKey. Area IDs that have no LED are ignored.
            // Contains scans the list once for each LED.
            foreach (var key in _leds.Keys)
            {
                if (_AreaLEDIds.Contains(key))
                {
                    _leds[key].AssignmentMode = Wpf3DKeyboardLedLayer.LEDAssignmentMode.Area;
                    _leds[key].ColorAssignmentColor = assignmentColor;
                }
                else
                    _leds[key].AssignmentMode = Wpf3DKeyboardLedLayer.LEDAssignmentMode.SingleKey;
            }
        }

        /// <summary>
        /// The smooth branch fades layers in and also fades background and overlay between light
        /// and dark looks; KeyAssignment darkens them while hiding LEDs.
        /// </summary>
        public override void SetRenderModeState(DeviceRenderModeState renderModeState, bool smoothTransition)
        {
            // Both branches handle the states the same way: Neutral and LEDLit match,
            // KeyAssignmentLoaded and any unlisted state change nothing.
            if (smoothTransition)
            {
                switch (renderModeState)
                {
                    case DeviceRenderModeState.Neutral:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeIn();
                        }
                        
                        _backgroundLayer.FadeIn();
                        _keyboardOverlayLayer.FadeIn();
                        
                        // FadeIn makes the layers visible, and the second pair of calls sets the
                        // light look they fade to.
                        _backgroundLayer.FadeToBackground();
                        _keyboardOverlayLayer.FadeToLight();
                        break;
                                
                    case DeviceRenderModeState.KeyAssignment:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeOut();
                        }
                        
                        _backgroundLayer.FadeIn();
                        _keyboardOverlayLayer.FadeIn();

                        // The smooth counterpart of SetForegroundDark(true) and SetDark(true) in
                        // the immediate branch.
                        _backgroundLayer.FadeToForeground();
                        _keyboardOverlayLayer.FadeToDark();
                        break;
                                
                    case DeviceRenderModeState.LEDLit:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeIn();
                        }
                        
                        _backgroundLayer.FadeIn();
                        _keyboardOverlayLayer.FadeIn();

                        _backgroundLayer.FadeToBackground();
                        _keyboardOverlayLayer.FadeToLight();
                        break;
                    
                    // Everything fades out, including the background and the overlay.
                    case DeviceRenderModeState.Disconnected:
                        foreach (var led in _leds.Values)
                        {
                            led.FadeOut();
                        }
                        _backgroundLayer.FadeOut();
                        _keyboardOverlayLayer.FadeOut();
                        break;
                            
                    case DeviceRenderModeState.KeyAssignmentLoaded:
                        break;
                }
            }
            else
            {
                // Sets the end states at once, without any fade.
                switch (renderModeState)
                {
                    case DeviceRenderModeState.Neutral:
                        foreach (var led in _leds.Values)
                        {
                            led.SetVisible();
                        }
                        _backgroundLayer.SetVisible();
                        _keyboardOverlayLayer.SetVisible();
                        _backgroundLayer.SetForegroundDark(false);
                        _keyboardOverlayLayer.SetDark(false);
                        break;

                    case DeviceRenderModeState.KeyAssignment:
                        foreach (var led in _leds.Values)
                        {
                            led.SetInvisible();
                        }
                        _backgroundLayer.SetVisible();
                        _keyboardOverlayLayer.SetVisible();
                        _backgroundLayer.SetForegroundDark(true);
                        _keyboardOverlayLayer.SetDark(true);
                        break;
                                
                    case DeviceRenderModeState.LEDLit:
                        foreach (var led in _leds.Values)
                        {
                            led.SetVisible();
                        }
                        _backgroundLayer.SetVisible();
                        _keyboardOverlayLayer.SetVisible();
                        _backgroundLayer.SetForegroundDark(false);
                        _keyboardOverlayLayer.SetDark(false);
                        break;

                    case DeviceRenderModeState.Disconnected:
                        foreach (var led in _leds.Values)
                        {
                            led.SetInvisible();
                        }
                        _backgroundLayer.SetInvisible();
                        _keyboardOverlayLayer.SetInvisible();
                        break;
                    
                    case DeviceRenderModeState.KeyAssignmentLoaded:
                        break;
                }
            }
        }

        /// <summary>
        /// Does nothing in None or Area mode, leaving _mouseOverDevice and _mouseOverLEDId at their
        /// last values.
        /// </summary>
        public override void CompareMouse()
        {
            // In None mode the method returns before any transform or hit test.
            if (_keyboardLEDAssignmentMode == KeyboardLEDAssignmentMode.None)
                return; // mouse position compare is inactive

            // WPF throws if ModelVisual3D is not a descendant of _viewPortRef, so the view must
            // already be in the viewport's tree.
            var transformFromModelToViewPort = ModelVisual3D.TransformToAncestor(_viewPortRef);

            var result = CalculatMouseInBoxCoords(transformFromModelToViewPort);

            // A negative X counts as outside the device. X=0 still counts as inside.
            _mouseOverDevice = (result.X >= 0);
            
            int oldMouseOverLEDId;

            // In Area mode neither case matches, so only _mouseOverDevice above is updated.
            switch (_keyboardLEDAssignmentMode)
            {
                case KeyboardLEDAssignmentMode.SingleKey:
                    // look for mouse over keyboard led
                    oldMouseOverLEDId = _mouseOverLEDId;
                    // Reset first so no LED stays marked when the mouse leaves the device or no
                    // LED passes the threshold.
                    _mouseOverLEDId = -1;
                    if (_mouseOverDevice)
                    {
                        // Starting at the threshold together with the strict > means only alpha
                        // above 200 counts. Among equal values, the first LED the dictionary
                        // yields keeps the hit.
                        byte maxValue = MouseOverLedAlphaThreshold;
                        foreach (var key in _leds.Keys)
                        {
                            // The mouse coordinates are cut to whole numbers before the alpha
                            // lookup.
                            var value = _leds[key].AlphaInsideCheck((int) result.X, (int) result.Y);
                            if (value > maxValue)
                            {
                                maxValue = value;
                                _mouseOverLEDId = key;
                            }
                        }
                    }

                    // Clears the previous LED before setting the new one, so the same ID hit twice
                    // ends marked true.
                    if (oldMouseOverLEDId > -1)
                        _leds[oldMouseOverLEDId].MouseOver = false;
                    if (_mouseOverLEDId > -1)
                        _leds[_mouseOverLEDId].MouseOver = true;
                    break;

                // Only _mouseOverDevice is passed to the area LEDs, and _mouseOverLEDId keeps its
                // old value. Every area ID must be a key of _leds, or the indexer throws.
                case KeyboardLEDAssignmentMode.AreaDragDrop:
                    // update device mouse over for all highlighted led
                    foreach (var key in _AreaLEDIds)
                        _leds[key].MouseOverDevice = _mouseOverDevice;
                    break;
            }
        }

        /// <summary>
        /// Returns the result of the last CompareMouse that got past the None check.
        /// </summary>
        public override bool IsMouseOverKeyboardArea()
        {
            return _mouseOverDevice;
        }

        /// <summary>
        /// Returns -1 when no LED passed the threshold, or the value from the last SingleKey
        /// comparison.
        /// </summary>
        public override int GetMouseOverKeyboardLEDId()
        {
            return _mouseOverLEDId;
        }

        public override float Alpha
        {
            get { return _alpha; }
            // Setting Alpha applies the value to the layers right away, not through a fade.
            set
            {
                _alpha = value;
                SetAlpha(_alpha);
            }
        }

        /// <summary>
        /// Returns true while any LED, the background or the overlay still changed this step.
        /// </summary>
        public override bool UpdateFade(float deltaTime)
        {
            // Each layer gets its own if rather than a || chain, so every layer advances on every
            // call even after one has already reported a change.
            bool updateSomething = false;
            foreach (var led in _leds.Values)
            {
                if (led.UpdateFade(deltaTime))
                    updateSomething = true;
            }
            
            if (_backgroundLayer.UpdateFade(deltaTime))
                updateSomething = true;
            
            if (_keyboardOverlayLayer.UpdateFade(deltaTime))
                updateSomething = true;
            
            return updateSomething;
        }

        public override void SetLEDColor(int ID, Color color, bool smoothTransition)
        {
            // An ID that has no LED layer is ignored without an error.
            if (_leds.ContainsKey(ID))
            {
                // A smooth change starts a fade to the colour. Otherwise LEDColor is set at once.
                if (smoothTransition)
                    _leds[ID].FadeToColor(color);
                else
                    _leds[ID].LEDColor = color;
            }
        }
    }
}
