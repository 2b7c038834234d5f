/*
 * Shows a sprite-sheet animation as one 3D quad. Each frame gets its own mesh, sized and placed
 * like that frame in the original image. Switching frames swaps the mesh and points the image
 * brush at that frame's part of the sheet. The layer lives in its own Model3DGroup, which
 * AddToGroup attaches to a parent group.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.WPF.Wpf3d.Geometry;

namespace Altevex.WPF.Wpf3d.RenderDevice.RenderLayers
{
    public class Wpf3DSpriteSheetLayer
    {
        private GeometryModel3D _geometryModel;
        private Model3DGroup _layerGroup;
        private DiffuseMaterial _material;
        private List<GeometrySpriteLayer> _spritesGeometries;
        private ImageBrush _imageBrush;
        private List<SpriteFrame> _frames;
        private int _imageWidth;
        private int _imageHeight;

        public Wpf3DSpriteSheetLayer(int originalWidth, int originalHeight,
            float relativeScale, DeviceImagePoolEntity devicePoolImage, List<SpriteFrame> frames,
            float baseScale)
        {
            // Cloned so the brush transform set for each frame changes only this layer's brush.
            _imageBrush = devicePoolImage.ImageBrush.Clone();
            _material = new DiffuseMaterial(_imageBrush);
            _layerGroup = new Model3DGroup();
            _spritesGeometries = new List<GeometrySpriteLayer>();
            _imageWidth = devicePoolImage.BitmapImage.PixelWidth;
            _imageHeight = devicePoolImage.BitmapImage.PixelHeight;

            foreach (var frame in frames)
            {
                _spritesGeometries.Add(new GeometrySpriteLayer(originalWidth, originalHeight,
                    frame.SourceWidth, frame.SourceHeight, frame.OffsetX, frame.OffsetY,
                    baseScale * (1 / relativeScale)));
            }

            _frames = frames;
            _geometryModel = new GeometryModel3D();
            _geometryModel.Material = _material;
            // With no back material, the quad's back face isn't drawn.
            _geometryModel.BackMaterial = null;
            // An empty frame list makes this throw, since there is no frame 0.
            SetToFrame(0);
            _layerGroup.Children.Add(_geometryModel);
        }

        public void SetToFrame(int frameIndex)
        {
            var frame = _frames[frameIndex];
            // Translating and then scaling maps the frame's rectangle, measured relative to the
            // whole sheet, onto 0..1. Example: a sheet 1000 px wide and a frame at x 200 with
            // width 250 give a shift of -0.2 and a factor of 4, so 0.2..0.45 becomes 0..1.
            var translate = new TranslateTransform(-frame.SourceX /
                (float)_imageWidth,
                -frame.SourceY /
                (float)_imageHeight);

            var scale = new ScaleTransform(1f / (frame.SourceWidth / (float)_imageWidth),
                1f / (frame.SourceHeight / (float)_imageHeight));

            var tG = new TransformGroup();
            tG.Children.Add(translate);
            tG.Children.Add(scale);

            _imageBrush.Transform = tG;
            _geometryModel.Geometry = _spritesGeometries[frameIndex].mesh;
        }

        public void SetToRelativeFrame(float relativeFrame)
        {
            // A relativeFrame from 0 to 1 picks a frame: with 12 frames, 0.5 gives 6, and 1.0
            // gives 12, which is clamped to 11.
            SetToFrame(System.Math.Clamp((int)(relativeFrame * _frames.Count), 0, _frames.Count - 1));
        }

        public void AddToGroup(Model3DGroup modelGroup)
        {
            modelGroup.Children.Add(_layerGroup);
        }
    }
}
