/*
 * Draws one keyboard LED as a textured 3D quad. Its material color comes from a base color, an
 * optional timed blend to a new color, an overall alpha, a fade-in/fade-out factor and a
 * key-assignment highlight mode. Property setters recompute the color at once. FadeToColor, FadeIn
 * and FadeOut only set targets, which later UpdateFade calls advance frame by frame. AddToGroup
 * places the model in a scene, and AlphaInsideCheck tests a pointer position against the layer's
 * bitmap.
 */
using Altevex.WPF.Wpf3d.Geometry;
using Altevex.WPF.Wpf3d.RenderDevice;
using Altevex.WPF.Wpf3d.Utils;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace Altevex.WPF.Wpf3d
{
	public class Wpf3DKeyboardLedLayer
	{
		private const float LighnessIntensity = 100f;
		private const float FadeColorDuration = 1f;
		private const float DiffuseColorIntensity = 0.99f;

		private AlphaCheckBitmap _alphaCheckBitmap = null;
		private GeometryModel3D _geometryModelDiffuse;
		private DiffuseMaterial _diffuse;
		private Color _startFadeColor;
		private Color _color;
		/// <summary>
		/// Progress of the color blend from 0 to 1; at 1 the blend is finished and _color is used
		/// unchanged.
		/// </summary>
		private float _fadeColorTime;
		private float _alpha;
		/// <summary>
		/// Fade-in/out factor from 0 to 1, multiplied into the final alpha; _fadeIn decides which
		/// way UpdateFade moves it.
		/// </summary>
		private float _fadeAlpha;
		private float _fadeTime;
		private bool _fadeIn;
		private bool _lastMouseOverLED = false;
		private bool _mouseOverDevice = false;
		private LEDAssignmentMode _assignmentMode;
		private Color _colorAssignmentColor;

		public Wpf3DKeyboardLedLayer(int baseWidth, int baseHeight, DeviceImagePoolEntity imagePoolEntity, float fadeTime, int layerPosX, int layerPosY, float baseScale)
		{
			_fadeTime = fadeTime;
			_fadeAlpha = 1;
			_fadeIn = true;

			BitmapSource bitmapSrc = ((BitmapSource)imagePoolEntity.BitmapImage);
			int widthPx = bitmapSrc.PixelWidth;
			int heightPx = bitmapSrc.PixelHeight;

			_alphaCheckBitmap = new AlphaCheckBitmap(imagePoolEntity.BitmapImage, layerPosX, layerPosY);
			Altevex.WPF.Wpf3d.Geometry.GeometryLayer geometryLayer = new Altevex.WPF.Wpf3d.Geometry.GeometryLayer(baseWidth, baseHeight, widthPx, heightPx, layerPosX, layerPosY, baseScale);
			_diffuse = new DiffuseMaterial(imagePoolEntity.ImageBrush);
            
			_geometryModelDiffuse = new GeometryModel3D();
			_geometryModelDiffuse.Geometry = geometryLayer.mesh;
			_geometryModelDiffuse.Material = _diffuse;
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
		/// Jumps straight to full visibility and ends any color blend, instead of fading.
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

		/// <summary>
		/// Only sets the direction; the visible change happens over later UpdateFade calls.
		/// </summary>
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
			get
			{
				return _color;
			}
			set
			{
				// Assigning the color directly cancels any running blend.
				_fadeColorTime = 1;
				_color = value;
				CalculateAndSetColor();
			}
		}

		/// <summary>
		/// Does not recompute the color; the first UpdateFade call does. The blend starts from the
		/// previous target _color, not from a mid-blend color that may be showing.
		/// </summary>
		public void FadeToColor(Color color)
		{
			_startFadeColor = _color;
			_color = color;
			_fadeColorTime = 0;
		}

		/// <summary>
		/// Returns true when it recomputed the color. With _fadeTime 0.5 and deltaTime 0.1,
		/// _fadeAlpha moves 0.2 per call, so it goes from 0 to 1 in five calls. The color blend
		/// always completes after a summed deltaTime of 1.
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

		public LEDAssignmentMode AssignmentMode	{
			get { return _assignmentMode; }	
			set {
				// Clears both hover flags so the new mode starts with no highlight;
				// MouseOverDevice recomputes through its own setter if it was true.
				MouseOverDevice = false;
				_lastMouseOverLED = false;	
				_assignmentMode = value;
				CalculateAndSetColor();
			}
		}

		public Color ColorAssignmentColor {
			get { return _colorAssignmentColor; }
			// Does not recompute; the new color appears at the next recalculation, such as a hover
			// change.
			set { _colorAssignmentColor = value; }
		}
		
		/// <summary>
		/// Blend example: start R 200, target R 100 and _fadeColorTime 0.5 give (100-200)*0.5+200 =
		/// 150.
		/// </summary>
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
			// With _alpha 1, _fadeAlpha 0.5 and A 255 this gives 127, because the cast drops the
			// fraction.
			byte alpha = (byte)(_alpha * _fadeAlpha * blendedColor.A);			

			switch (_assignmentMode)
			{
				case LEDAssignmentMode.SingleKey:
					// In SingleKey mode, an LED not under the pointer drops to a tenth of its
					// alpha (127 becomes 12), while the hovered LED shows the assignment color.
					if (!_lastMouseOverLED)
					{
						alpha /= 10;
					}
					else
					{
						blendedColor = _colorAssignmentColor;
					}
					break;
				// In Area mode, hovering anywhere on the device paints this LED with the
				// assignment color at its normal alpha.
				case LEDAssignmentMode.Area:
					if (_mouseOverDevice)
					{
						blendedColor = _colorAssignmentColor;
					}
					break;
				default:
					break;
			}


			// The result goes into the material's Color, which WPF combines with the image brush;
			// RGB is scaled by 0.99.
			_diffuse.Color = Color.FromArgb(alpha, 
				(byte)(blendedColor.R * DiffuseColorIntensity), 
				(byte)(blendedColor.G *DiffuseColorIntensity),
				(byte)(blendedColor.B * DiffuseColorIntensity));
		}

		public void AddToGroup(Model3DGroup modelGroup)
		{
			modelGroup.Children.Add(_geometryModelDiffuse);
		}


		/// <summary>
		/// Passes the pointer to the bitmap check, which received this layer's offset in the
		/// constructor.
		/// </summary>
		public byte AlphaInsideCheck(int mouseX, int mouseY)
		{
			return _alphaCheckBitmap.AlphaInsideCheck(mouseX, mouseY);
		}

		public bool MouseOver
		{
			get
			{
				return _lastMouseOverLED;
			}
			set
			{
				// Recomputes only when the value changes, so repeated updates with the same hover
				// state do no work.
				if (_lastMouseOverLED != value)
				{
					_lastMouseOverLED = value;
					CalculateAndSetColor();
				}
			}
		}

		public bool MouseOverDevice
		{
			get
			{
				return _mouseOverDevice;
			}
			set
			{
				bool lastMouseDeviceValue = _mouseOverDevice;
				_mouseOverDevice = value;
				if (lastMouseDeviceValue != value)
				{
					CalculateAndSetColor();
				}
			}
		}

		public enum LEDAssignmentMode
		{
			None, SingleKey, Area
		}
	}
}
