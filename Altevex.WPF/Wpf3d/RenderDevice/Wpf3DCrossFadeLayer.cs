/*
 * Draws two textured quads on one shared mesh, a background and a foreground above it, and blends
 * between them. Three values in 0..1 drive the look: an overall fade, the foreground's share over
 * the background, and the foreground's darkness. Set methods jump a value to an end, while Fade
 * methods only choose a direction. UpdateFade moves each value toward its end once per frame and,
 * when something moved, UpdateAlphaAndForegroundDarkness writes the material colors and adds or
 * removes the models. AddToGroup attaches the whole layer to a scene.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Altevex.WPF.Wpf3d.Geometry;

namespace Altevex.WPF.Wpf3d.RenderDevice
{
    /// <summary>
    /// This class represents a two layered object with a separate foreground and background.
    /// It enables fading between foreground and background and fading the foreground into and out of darkness.
    /// </summary>
    public class Wpf3DCrossFadeLayer
    {
        /// <summary>
        /// Gray level of the foreground when fully dark; full light is 255.
        /// </summary>
        private const byte DarkColor = 102;

        private GeometryModel3D _geometryModelBackground;
        private DiffuseMaterial _materialBackground;

        private GeometryModel3D _geometryModelForeground;
        private DiffuseMaterial _materialForeground;

        private Model3DGroup _layerGroup;
        private Model3DGroup _foregroundGroup;
        private Model3DGroup _backgroundGroup;

        /// <summary>
        /// Outer multiplier set through Alpha, applied on top of the fade values.
        /// </summary>
        private float _alpha;
        /// <summary>
        /// Each of these values moves toward 1 while its flag is true and toward 0 while it is
        /// false.
        /// </summary>
        private float _fadeForegroundAlpha;
        private float _fadeAlpha;
        private bool _fadeIn;
        private float _fadeTime;
        private bool _fadeForegroundIn;

        /// <summary>
        /// 0 leaves the foreground at gray 255, 1 lowers it to DarkColor.
        /// </summary>
        private float _fadeDarkness;
        private bool _fadeToDarkness;

        /// <summary>
        /// Both models share the mesh sized from the background bitmap. The layer starts fully
        /// visible, showing the foreground, not dark, but no material color is written until a Set
        /// method, Alpha, or an UpdateFade that moves a value.
        /// </summary>
        public Wpf3DCrossFadeLayer(int baseWidth, int baseHeight, DeviceImagePoolEntity devicePoolImageBackground, DeviceImagePoolEntity devicePoolImageForeground, float fadeTime, int layerPosX, int layerPosY, float baseScale)
        {
            _fadeTime = fadeTime;
            _fadeForegroundAlpha = 1.0f;
            _fadeAlpha = 1.0f;
            _fadeForegroundIn = true;
            _fadeIn = true;

            _layerGroup = new Model3DGroup();
            int bitmapWidth = ((BitmapSource) devicePoolImageBackground.BitmapImage).PixelWidth;
            int bitmapHeight = ((BitmapSource) devicePoolImageBackground.BitmapImage).PixelHeight;

            GeometryLayer geometryLayer = new GeometryLayer(baseWidth, baseHeight, bitmapWidth, bitmapHeight, layerPosX, layerPosY, baseScale);

            _materialBackground = new DiffuseMaterial(devicePoolImageBackground.ImageBrush);
            _geometryModelBackground = new GeometryModel3D();
            _geometryModelBackground.Geometry = geometryLayer.mesh;
            _geometryModelBackground.Material = _materialBackground;
            // With no back material, the quads are not drawn when seen from behind.
            _geometryModelBackground.BackMaterial = null;

            _materialForeground = new DiffuseMaterial(devicePoolImageForeground.ImageBrush);
            _geometryModelForeground = new GeometryModel3D();
            _geometryModelForeground.Geometry = geometryLayer.mesh;
            _geometryModelForeground.Material = _materialForeground;
            _geometryModelForeground.BackMaterial = null;

            _alpha = 1.0f;

            _backgroundGroup = new Model3DGroup();
            _backgroundGroup.Children.Add(_geometryModelBackground);

            _foregroundGroup = new Model3DGroup();
            _foregroundGroup.Children.Add(_geometryModelForeground);

            // The background group is added before the foreground group, so the foreground is
            // drawn after it.
            _layerGroup.Children.Add(_backgroundGroup);
            _layerGroup.Children.Add(_foregroundGroup);
        }

        /// <summary>
        /// Jumps to full visibility and applies it at once, ending any fade-out in progress.
        /// </summary>
        public void SetVisible()
        {
            _fadeAlpha = 1.0f;
            _fadeIn = true;
            UpdateAlphaAndForegroundDarkness();
        }

        public void SetInvisible()
        {
            _fadeAlpha = 0.0f;
            _fadeIn = false;
            UpdateAlphaAndForegroundDarkness();
        }

        /// <summary>
        /// Only sets the direction; the value changes in later UpdateFade calls.
        /// </summary>
        public void FadeIn()
        {
            _fadeIn = true;
        }

        public void FadeOut()
        {
            _fadeIn = false;
        }

        public void SetToForeground()
        {
            _fadeForegroundAlpha = 1.0f;
            _fadeForegroundIn = true;
            UpdateAlphaAndForegroundDarkness();
        }

        public void SetToBackground()
        {
            _fadeForegroundAlpha = 0.0f;
            _fadeForegroundIn = false;
            UpdateAlphaAndForegroundDarkness();
        }

        public void FadeToForeground()
        {
            _fadeForegroundIn = true;
        }

        public void FadeToBackground()
        {
            _fadeForegroundIn = false;
        }

        /// <summary>
        /// Sets darkness to an end at once and points its flag at the same end, so UpdateFade has
        /// nothing left to do for it.
        /// </summary>
        public void SetForegroundDark(bool dark)
        {
            if (!dark)
            {
                _fadeDarkness = 0.0f;
                _fadeToDarkness = false;
            }
            else
            {
                _fadeDarkness = 1.0f;
                _fadeToDarkness = true;
            }
            UpdateAlphaAndForegroundDarkness();
        }

        public void FadeForegroundToDark()
        {
            _fadeToDarkness = true;
        }

        public void FadeForegroundToLight()
        {
            _fadeToDarkness = false;
        }

        /// <summary>
        /// Moves each value by deltaTime / _fadeTime toward its target and clamps it to 0..1. With
        /// _fadeTime 0.5 and frames of 0.1 the step is 0.2, so a full change takes five calls. A
        /// _fadeTime of zero makes the step infinite, so a positive deltaTime reaches the end in
        /// one call. Returns true only if some value moved in this call.
        /// </summary>
        public bool UpdateFade(float deltaTime)
        {
            bool updated = false;

            // For each value the two checks have opposite flag conditions, so at most one of them
            // runs.
            if (_fadeToDarkness && _fadeDarkness < 1.0f)
            {
                _fadeDarkness += deltaTime * (1.0f / _fadeTime);
                if (_fadeDarkness > 1.0f)
                {
                    _fadeDarkness = 1.0f;
                }
                updated = true;
            }
            if (!_fadeToDarkness && _fadeDarkness > 0.0f)
            {
                _fadeDarkness -= deltaTime * (1.0f / _fadeTime);
                if (_fadeDarkness < 0.0f)
                {
                    _fadeDarkness = 0.0f;
                }
                updated = true;
            }

            if (_fadeForegroundIn && _fadeForegroundAlpha < 1.0f)
            {
                _fadeForegroundAlpha += deltaTime * (1.0f / _fadeTime);
                if (_fadeForegroundAlpha > 1.0f)
                {
                    _fadeForegroundAlpha = 1.0f;
                }
                updated = true;
            }
            if (!_fadeForegroundIn && _fadeForegroundAlpha > 0.0f)
            {
                _fadeForegroundAlpha -= deltaTime * (1.0f / _fadeTime);
                if (_fadeForegroundAlpha < 0.0f)
                {
                    _fadeForegroundAlpha = 0.0f;
                }
                updated = true;
            }

            if (!_fadeIn && _fadeAlpha > 0.0f)
            {
                _fadeAlpha -= deltaTime * (1.0f / _fadeTime);
                if (_fadeAlpha < 0.0f)
                {
                    _fadeAlpha = 0.0f;
                }
                updated = true;
            }
            if (_fadeIn && _fadeAlpha < 1.0f)
            {
                _fadeAlpha += deltaTime * (1.0f / _fadeTime);
                if (_fadeAlpha > 1.0f)
                {
                    _fadeAlpha = 1.0f;
                }
                updated = true;
            }

            if (updated)
            {
                UpdateAlphaAndForegroundDarkness();
            }
            return updated;
        }

        /// <summary>
        /// Background alpha is _alpha * _fadeAlpha, and foreground alpha also multiplies in
        /// _fadeForegroundAlpha; both become bytes by truncation, so 0.5 gives 127. Gray runs from
        /// 255 at darkness 0 to DarkColor at 1: darkness 0.5 gives 0.5 * 153 + 102 = 178.5, stored
        /// as 178. Only the foreground is darkened; the background stays white.
        /// </summary>
        private void UpdateAlphaAndForegroundDarkness()
        {
            float backgroundAlpha = _alpha * _fadeAlpha;
            float foregroundAlpha = _alpha * _fadeForegroundAlpha * _fadeAlpha;
            _materialBackground.Color = Color.FromArgb((byte)(backgroundAlpha * 255), 255, 255, 255);
            byte gray = (byte)((1.0f - _fadeDarkness) * (255.0f - DarkColor) + DarkColor);
            _materialForeground.Color = Color.FromArgb((byte)(foregroundAlpha * 255), gray, gray, gray);

            // An opaque foreground covers the background, so the background model is taken out. A
            // transparent foreground is taken out and the background put back. When the whole
            // layer is faded out, the background stays in its group with alpha 0.
            if (foregroundAlpha >= 1.0f)
            {
                if (_backgroundGroup.Children.Contains(_geometryModelBackground))
                {
                    _backgroundGroup.Children.Remove(_geometryModelBackground);
                }
                if (!_foregroundGroup.Children.Contains(_geometryModelForeground))
                {
                    _foregroundGroup.Children.Add(_geometryModelForeground);
                }
            }
            else if (foregroundAlpha <= 0.0f)
            {
                if (_foregroundGroup.Children.Contains(_geometryModelForeground))
                {
                    _foregroundGroup.Children.Remove(_geometryModelForeground);
                }
                if (!_backgroundGroup.Children.Contains(_geometryModelBackground))
                {
                    _backgroundGroup.Children.Add(_geometryModelBackground);
                }
            }
            else
            {
                if (!_foregroundGroup.Children.Contains(_geometryModelForeground))
                {
                    _foregroundGroup.Children.Add(_geometryModelForeground);
                }
                if (!_backgroundGroup.Children.Contains(_geometryModelBackground))
                {
                    _backgroundGroup.Children.Add(_geometryModelBackground);
                }
            }
        }

        /// <summary>
        /// Setting Alpha rewrites colors and membership at once without touching the fade values.
        /// </summary>
        public float Alpha
        {
            get => _alpha;
            set
            {
                _alpha = value;
                UpdateAlphaAndForegroundDarkness();
            }
        }

        /// <summary>
        /// Adds the inner group, so later adding and removing of models stays inside this layer's
        /// own groups.
        /// </summary>
        public void AddToGroup(Model3DGroup modelGroup)
        {
            modelGroup.Children.Add(_layerGroup);
        }
    }
}
