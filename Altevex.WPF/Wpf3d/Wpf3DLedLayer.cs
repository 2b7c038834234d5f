/*
 * Draws one LED as two textured 3D models over the same mesh: a diffuse one tinted with the LED
 * color, and an emissive one that adds a glow scaled by the color's lightness. Color and
 * visibility follow the same rules as the keyboard LED layer. Setters recompute at once, while
 * FadeToColor, FadeIn and FadeOut set targets that per-frame UpdateFade calls advance. Both
 * materials always receive the same alpha.
 */
using Altevex.Controls.AltevexColors.Utils;
using Altevex.WPF.Wpf3d.Geometry;
using Altevex.WPF.Wpf3d.RenderDevice;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace Altevex.WPF.Wpf3d
{

	public class Wpf3DLedLayer
	{
		private const float LighnessIntensity = 100f;
		private const float FadeColorDuration = 1f;
		private const float DiffuseColorIntensity = 0.99f;
		private GeometryModel3D _geometryModelDiffuse;
		private GeometryModel3D _geometryModelEmissive;
		private DiffuseMaterial _diffuse;
		private EmissiveMaterial _emissive;
		private Color _startFadeColor;
		private Color _color;
		private float _fadeColorTime;
		private float _alpha;
		private float _fadeAlpha;
		private float _fadeTime;
		private bool _fadeIn;

		public Wpf3DLedLayer(int baseWidth, int baseHeight, DeviceImagePoolEntity imagePoolEntity, float fadeTime, int layerPosX, int layerPosY, float baseScale)
		{
			_fadeTime = fadeTime;
			_fadeAlpha = 1;
			_fadeIn = true;

			BitmapSource bitmapSrc = ((BitmapSource)imagePoolEntity.BitmapImage);
			int widthPx = bitmapSrc.PixelWidth;
			int heightPx = bitmapSrc.PixelHeight;

			Altevex.WPF.Wpf3d.Geometry.GeometryLayer geometryLayer = new Altevex.WPF.Wpf3d.Geometry.GeometryLayer( baseWidth, baseHeight, widthPx, heightPx, layerPosX, layerPosY, baseScale);
			_diffuse = new DiffuseMaterial(imagePoolEntity.ImageBrush);

			_geometryModelDiffuse = new GeometryModel3D();
			_geometryModelDiffuse.Geometry = geometryLayer.mesh;
			_geometryModelDiffuse.Material = _diffuse;

			// Shares the diffuse model's mesh and brush, so the glow covers the same shape.
			_emissive = new EmissiveMaterial(imagePoolEntity.ImageBrush);
			_geometryModelEmissive = new GeometryModel3D();
			_geometryModelEmissive.Geometry = geometryLayer.mesh;
			_geometryModelEmissive.Material = _emissive;
		}

		public float Alpha
		{
			get { return _alpha; }
			set
			{
				_alpha = value;
				CalculateAndSetColor();
			}
		}

		/// <summary>
		/// Jumps to full visibility and ends any color blend, skipping the fade.
		/// </summary>
		public void SetVisible()
		{
			_fadeColorTime = 1;
			_fadeAlpha = 1;
			_fadeIn = true;
			CalculateAndSetColor();
		}

		public void SetInvisible()
		{
			_fadeColorTime = 1;
			_fadeAlpha = 0;
			_fadeIn = false;
			CalculateAndSetColor();
		}

		public void FadeIn()
		{
			_fadeIn = true;
		}

		public void FadeOut()
		{
			_fadeIn = false;
		}

		public Color LEDColor
		{
			get { return _color; }
			set
			{
				// Assigning the color directly cancels any running blend.
				_fadeColorTime = 1;
				_color = value;
				CalculateAndSetColor();
			}
		}

		/// <summary>
		/// Only stores the blend; the color starts changing at the first UpdateFade call and begins
		/// from the previous target.
		/// </summary>
		public void FadeToColor(Color color)
		{
			_startFadeColor = _color;
			_color = color;
			_fadeColorTime = 0;
		}

		/// <summary>
		/// Returns true when it recomputed the colors. _fadeAlpha changes by deltaTime/_fadeTime
		/// per call, for example 0.1/0.5 = 0.2, so five calls complete a fade. The color blend
		/// completes after a summed deltaTime of 1.
		/// </summary>
		public bool UpdateFade(float deltaTime)
		{
			bool recalcColor = false;
			if (_fadeColorTime < 1)
			{
				_fadeColorTime += deltaTime * FadeColorDuration;
				if (_fadeColorTime > 1)
				{
					_fadeColorTime = 1;
				}
				recalcColor = true;
			}
			if ((_fadeIn) && (_fadeAlpha < 1))
			{
				_fadeAlpha += deltaTime * (1 / _fadeTime);
				if (_fadeAlpha > 1)
				{
					_fadeAlpha = 1;
				}
				recalcColor = true;
			}
			if ((!_fadeIn) && (_fadeAlpha > 0))
			{
				_fadeAlpha -= deltaTime * (1 / _fadeTime);
				if (_fadeAlpha < 0)
				{
					_fadeAlpha = 0;
				}
				recalcColor = true;
			}
			if (recalcColor)
			{
				CalculateAndSetColor();
			}
			return recalcColor;
		}

		private void CalculateAndSetColor()
		{
			Color blendedColor;
			if (_fadeColorTime < 1)
			{
				blendedColor = Color.FromArgb(
					(byte)((_color.A - _startFadeColor.A) * _fadeColorTime + _startFadeColor.A),
					(byte)((_color.R - _startFadeColor.R) * _fadeColorTime + _startFadeColor.R),
					(byte)((_color.G - _startFadeColor.G) * _fadeColorTime + _startFadeColor.G),
					(byte)((_color.B - _startFadeColor.B) * _fadeColorTime + _startFadeColor.B));
			}
			else
			{
				blendedColor = _color;
			}
			// Used for both materials; with _alpha 1, _fadeAlpha 0.5 and A 255 it is 127.
			byte alpha = (byte)(_alpha * _fadeAlpha * blendedColor.A);
			_diffuse.Color = Color.FromArgb(alpha, 
				(byte)(blendedColor.R * DiffuseColorIntensity), 
				(byte)(blendedColor.G *DiffuseColorIntensity),
				(byte)(blendedColor.B * DiffuseColorIntensity));
			// If lightness were 0.5, a red channel of 200 would give 200*0.5 + 0.5*100 = 150.
			// Math.Min caps each sum at 255 before the byte cast.
			float lightness = ColorUtils.GetLightness(blendedColor);
			_emissive.Color = Color.FromArgb(
				alpha,
				(byte)Math.Min(blendedColor.R * lightness + lightness * LighnessIntensity, 255),
				(byte)Math.Min( blendedColor.G * lightness + lightness * LighnessIntensity, 255),
				(byte)Math.Min( blendedColor.B * lightness + lightness * LighnessIntensity, 255));
		}

		/// <summary>
		/// Adds both models, so the glow is always drawn together with the base color.
		/// </summary>
		public void AddToGroup(Model3DGroup modelGroup)
		{
			modelGroup.Children.Add(_geometryModelDiffuse);
			modelGroup.Children.Add(_geometryModelEmissive);
		}
	}
}
