/*
 * Shows one bitmap as a flat textured 3D layer with adjustable transparency, ready to add to a
 * Model3DGroup.
 */
using Altevex.WPF.Wpf3d.Geometry;
using Altevex.WPF.Wpf3d.RenderDevice;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace Altevex.WPF.Wpf3d
{
	public class Wpf3DLayer
	{
		private GeometryModel3D _geometryModel;
		private DiffuseMaterial _material;
		private float _alpha;

		public Wpf3DLayer(int baseWidth, int baseHeight, DeviceImagePoolEntity devicePoolImage, int layerPosX, int layerPosY, float baseScale)
		{
			BitmapSource bitmapSrc = ((BitmapSource)devicePoolImage.BitmapImage);
			int widthPx = bitmapSrc.PixelWidth;
			int heightPx = bitmapSrc.PixelHeight;

			Altevex.WPF.Wpf3d.Geometry.GeometryLayer geometryLayer = new Altevex.WPF.Wpf3d.Geometry.GeometryLayer(baseWidth, baseHeight, widthPx, heightPx, layerPosX, layerPosY, baseScale);
			_material = new DiffuseMaterial(devicePoolImage.ImageBrush);
			_geometryModel = new GeometryModel3D();
			_geometryModel.Geometry = geometryLayer.mesh;
			_geometryModel.Material = _material;
			// With no back material, the layer is drawn only from its front side.
			_geometryModel.BackMaterial = null;
			_alpha = 1;
		}

		/// <summary>
		/// Expects a value from 0 to 1. For example, 0.5 becomes byte alpha 127 on white, so only
		/// the transparency changes.
		/// </summary>
		public float Alpha
		{
			get { return _alpha; }
			set
			{
				_alpha = value;
				_material.Color = Color.FromArgb((byte)(_alpha * 255), 255, 255, 255);
			}
		}

		public void AddToGroup(Model3DGroup modelGroup)
		{
			modelGroup.Children.Add(_geometryModel);
		}
	}
}
