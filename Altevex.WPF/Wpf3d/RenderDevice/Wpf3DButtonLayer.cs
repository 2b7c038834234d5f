/*
 * Shows one clickable part of a device model as a textured quad in a shared Model3DGroup, drawn
 * either as a tinted outline or as a filled image. The constructor builds both models on quads
 * sized from the filled bitmap and adds only the outline; later changes to the outline's presence
 * go through a Fader. SetState stores a normal and a hover state and applies the normal one.
 * CheckMouse tests the pointer against the filled bitmap's opaque parts and re-applies the
 * matching state only when the hover result flips. UpdateFade forwards frame time to the Fader.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Altevex.WPF.Wpf3d.Geometry;
using Altevex.WPF.Wpf3d.RenderDevice.RenderLayers.Features;
using Altevex.WPF.Wpf3d.RenderDevice.RenderLayers.Features.Interfaces;
using Altevex.WPF.Wpf3d.RenderDevice.RenderLayers.Features.Models;
using Altevex.WPF.Wpf3d.Utils;

namespace Altevex.WPF.Wpf3d.RenderDevice
{
    /// <summary>
    /// This class represents a single but colorable layer on a device model.
    /// An alpha check is performed to make sure only non transparent parts in the texture are clickable.
    /// </summary>
    public class Wpf3DButtonLayer : IFading
    {
        /// <summary>
        /// Built from the filled image, so hit testing follows the filled shape even while only the
        /// outline is shown.
        /// </summary>
        private AlphaCheckBitmap _alphaCheckBitmap;

        private GeometryModel3D _outlineGeometryModel;
        private DiffuseMaterial _outlineMaterial;

        private GeometryModel3D _filledGeometryModel;
        private DiffuseMaterial _filledMaterial;

        /// <summary>
        /// Parent group passed in by the caller; this layer adds and removes its own two models in
        /// it and also hands it to the Fader.
        /// </summary>
        private Model3DGroup _modelGroupRef;

        /// <summary>
        /// Last hover result from CheckMouse, starting false; the view is re-applied only when a
        /// new result differs from it.
        /// </summary>
        private bool _lastMouseOver;

        public Fader Fader { get; }

        /// <summary>
        /// These hold the enum's default value until SetState is first called.
        /// </summary>
        private DeviceButtonState _currentNormalState;
        private DeviceButtonState _currentMouseOverState;

        /// <summary>
        /// Colors written to the outline material per state; FromRgb makes them fully opaque, and
        /// the material color tints the outline texture.
        /// </summary>
        private Color DarkBlue = Color.FromRgb(161, 255, 251);
        private Color HighlightBlue = Color.FromRgb(161, 255, 251);
        private Color DarkRed = Color.FromRgb(100, 0, 0);
        private Color HighlightRed = Color.FromRgb(255, 0, 0);
        private Color Dangerzone = Color.FromRgb(255, 68, 131);
        private Color White = Color.FromRgb(255, 255, 255);
        private Color Grey = Color.FromRgb(128, 128, 128);

        public Wpf3DButtonLayer(int baseWidth, int baseHeight, float fadeTime, float delayTime,
            DeviceImagePoolEntity outlineImageEntity, DeviceImagePoolEntity filledImageEntity, int layerPosX, int layerPosY, Model3DGroup modelGroup, float baseScale)
        {
            _modelGroupRef = modelGroup;
            // Both quads use the filled bitmap's pixel size, so the outline image is placed on a
            // quad of the same size as the filled one.
            int bitmapWidth = ((BitmapSource) filledImageEntity.BitmapImage).PixelWidth;
            int bitmapHeight = ((BitmapSource) filledImageEntity.BitmapImage).PixelHeight;

            _alphaCheckBitmap = new AlphaCheckBitmap(filledImageEntity.BitmapImage, layerPosX, layerPosY);

            ImageBrush filledImageBrush = new ImageBrush(filledImageEntity.BitmapImage);
            GeometryLayer filledGeometryLayer = new GeometryLayer(baseWidth, baseHeight, bitmapWidth, bitmapHeight, layerPosX, layerPosY, baseScale);

            _filledMaterial = new DiffuseMaterial(filledImageBrush);

            _filledGeometryModel = new GeometryModel3D();
            _filledGeometryModel.Geometry = filledGeometryLayer.mesh;
            _filledGeometryModel.Material = _filledMaterial;

            ImageBrush outlineImageBrush = new ImageBrush(outlineImageEntity.BitmapImage);
            GeometryLayer outlineGeometryLayer = new GeometryLayer(baseWidth, baseHeight, bitmapWidth, bitmapHeight, layerPosX, layerPosY, baseScale);

            _outlineMaterial = new DiffuseMaterial(outlineImageBrush);

            _outlineGeometryModel = new GeometryModel3D();
            _outlineGeometryModel.Geometry = outlineGeometryLayer.mesh;
            _outlineGeometryModel.Material = _outlineMaterial;

            // Only the outline starts in the group; the filled model is added later by
            // UpdateViewState.
            _modelGroupRef.Children.Add(_outlineGeometryModel);

            // The Fader receives the outline model, its material and the parent group, so later
            // visibility changes of the outline are made through it.
            Fader = new Fader(new FaderArgs(_outlineGeometryModel, _outlineMaterial, _modelGroupRef, 1.0f, 1.6f));

        }

        /// <summary>
        /// Replaces both states and shows the normal one at once; the hover state takes effect when
        /// CheckMouse next reports a change to hovering.
        /// </summary>
        public void SetState(DeviceButtonState normalState, DeviceButtonState mouseOverState)
        {
            _currentNormalState = normalState;
            _currentMouseOverState = mouseOverState;
            UpdateViewState(false);
        }

        /// <summary>
        /// Picks the hover or normal state and makes the group match it: FilledBlue shows only the
        /// filled model, Invisible shows neither, and every outline state removes the filled model
        /// and recolors the outline. The Contains checks before each Add or Remove keep repeated
        /// calls from adding a model twice or removing a missing one. A state value without a case
        /// leaves the group and colors as they are.
        /// </summary>
        private void UpdateViewState(bool mouseOver)
        {
            DeviceButtonState state = _currentNormalState;
            if (mouseOver)
            {
                state = _currentMouseOverState;
            }

            switch (state)
            {
                case DeviceButtonState.FilledBlue:
                    // Fader.SetInvisible is called only while the outline model is still in the
                    // group.
                    if (_modelGroupRef.Children.Contains(_outlineGeometryModel))
                    {
                        Fader.SetInvisible();
                    }
                    if (!_modelGroupRef.Children.Contains(_filledGeometryModel))
                    {
                        _modelGroupRef.Children.Add(_filledGeometryModel);
                    }
                    break;
                case DeviceButtonState.Invisible:
                    if (_modelGroupRef.Children.Contains(_outlineGeometryModel))
                    {
                        Fader.SetInvisible();
                    }
                    if (_modelGroupRef.Children.Contains(_filledGeometryModel))
                    {
                        _modelGroupRef.Children.Remove(_filledGeometryModel);
                    }
                    break;
                case DeviceButtonState.OutlineBlue:
                    if (!_modelGroupRef.Children.Contains(_outlineGeometryModel))
                    {
                        Fader.SetVisible();
                    }
                    if (_modelGroupRef.Children.Contains(_filledGeometryModel))
                    {
                        _modelGroupRef.Children.Remove(_filledGeometryModel);
                    }
                    // The color is set on every call, even when the outline was already shown, so
                    // switching between outline states only recolors it.
                    _outlineMaterial.Color = DarkBlue;
                    break;
                case DeviceButtonState.OutlineRed:
                    if (!_modelGroupRef.Children.Contains(_outlineGeometryModel))
                    {
                        Fader.SetVisible();
                    }
                    if (_modelGroupRef.Children.Contains(_filledGeometryModel))
                    {
                        _modelGroupRef.Children.Remove(_filledGeometryModel);
                    }
                    _outlineMaterial.Color = DarkRed;
                    break;
                case DeviceButtonState.OutlineHighlightRed:
                    if (!_modelGroupRef.Children.Contains(_outlineGeometryModel))
                    {
                        Fader.SetVisible();
                    }
                    if (_modelGroupRef.Children.Contains(_filledGeometryModel))
                    {
                        _modelGroupRef.Children.Remove(_filledGeometryModel);
                    }
                    _outlineMaterial.Color = HighlightRed;
                    break;
                case DeviceButtonState.Dangerzone:
                    if (!_modelGroupRef.Children.Contains(_outlineGeometryModel))
                    {
                        Fader.SetVisible();
                    }
                    if (_modelGroupRef.Children.Contains(_filledGeometryModel))
                    {
                        _modelGroupRef.Children.Remove(_filledGeometryModel);
                    }
                    _outlineMaterial.Color = Dangerzone;
                    break;
                case DeviceButtonState.OutlineHighlightBlue:
                    if (!_modelGroupRef.Children.Contains(_outlineGeometryModel))
                    {
                        Fader.SetVisible();
                    }
                    if (_modelGroupRef.Children.Contains(_filledGeometryModel))
                    {
                        _modelGroupRef.Children.Remove(_filledGeometryModel);
                    }
                    _outlineMaterial.Color = HighlightBlue;
                    break;
                // Unlike the other outline states, white calls Fader.FadeIn rather than SetVisible
                // when the outline is absent.
                case DeviceButtonState.OutlineWhite:
                    if (!_modelGroupRef.Children.Contains(_outlineGeometryModel))
                    {
                        Fader.FadeIn();
                    }
                    if (_modelGroupRef.Children.Contains(_filledGeometryModel))
                    {
                        _modelGroupRef.Children.Remove(_filledGeometryModel);
                    }
                    _outlineMaterial.Color = White;
                    break;
                case DeviceButtonState.OutlineGrey:
                    if (!_modelGroupRef.Children.Contains(_outlineGeometryModel))
                    {
                        Fader.SetVisible();
                    }
                    if (_modelGroupRef.Children.Contains(_filledGeometryModel))
                    {
                        _modelGroupRef.Children.Remove(_filledGeometryModel);
                    }
                    _outlineMaterial.Color = Grey;
                    break;
            }
        }

        /// <summary>
        /// This method checks if a mouse position is over this particular object and returns True or False. 
        /// The AlphaCheckBitmap enables that only the visual parts of the layer style objects registrate mouse clicks
        /// and hover/mouseover states.
        /// </summary>
        /// <param name="mouseX"></param>
        /// <param name="mouseY"></param>
        /// <returns></returns>
        public bool CheckMouse(int mouseX, int mouseY)
        {
            // The view is refreshed only when the result differs from the previous call, so a
            // pointer that stays inside or outside costs just the check; the result is returned
            // either way.
            bool alphaCheck = _alphaCheckBitmap.InsideCheck(mouseX, mouseY, 10);
            if (_lastMouseOver != alphaCheck)
            {
                _lastMouseOver = alphaCheck;
                UpdateViewState(_lastMouseOver);
            }
            return alphaCheck;
        }

        /// <summary>
        /// Forwards the frame time to the outline's Fader and returns its result unchanged.
        /// </summary>
        public bool UpdateFade(float deltaTime)
        {
            return Fader.UpdateFade(deltaTime);
        }

        private struct PixelColor
        {
            public byte Blue;
            public byte Green;
            public byte Red;
            public byte Alpha;
        }
    }
}
