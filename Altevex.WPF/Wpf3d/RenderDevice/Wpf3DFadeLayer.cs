/*
 * Draws one textured quad whose opacity and gray level fade toward targets over time, with a delay
 * before each fade starts. Set methods jump visibility or darkness to an end at once, while Fade
 * methods only set a direction. UpdateFade, called once per frame, waits out the delay and then
 * moves the values by deltaTime / _fadeTime. UpdateAlphaAndDarkness turns the values into the
 * material color and takes the model out of its group while it is fully transparent.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Altevex.WPF.Wpf3d.Geometry;

namespace Altevex.WPF.Wpf3d.RenderDevice
{
    /// <summary>
    /// This class represents a single layer object like the backlight or keyboard letters.
    /// It handles fading out and into visibility and darkness states.
    /// </summary>
    public class Wpf3DFadeLayer
    {
        private const byte DarkColor = 102;

        private GeometryModel3D _geometryModel;
        private DiffuseMaterial _material;

        private Model3DGroup _layerGroup;

        /// <summary>
        /// Outer multiplier set through Alpha, multiplied with _fadeAlpha.
        /// </summary>
        private float _alpha;
        private float _fadeAlpha;
        private float _fadeTime;
        private readonly float _delayTime;
        private bool _fadeIn;

        private float _fadeDarkness;
        private bool _fadeToDarkness;
        /// <summary>
        /// Time waited since the current fade was requested; reset to zero once nothing is left to
        /// fade.
        /// </summary>
        private float _fadeDelay;

        /// <summary>
        /// Starts fully visible and not dark, but the material color is first written by a Set
        /// method, Alpha, or an UpdateFade that moves a value.
        /// </summary>
        public Wpf3DFadeLayer(int baseWidth, int baseHeight, DeviceImagePoolEntity devicePoolImage, float fadeTime, float delayTime, int layerPosX, int layerPosY, float baseScale)
        {
            _fadeTime = fadeTime;
            _fadeAlpha = 1.0f;
            _fadeIn = true;
            _delayTime = delayTime;

            _layerGroup = new Model3DGroup();
            int bitmapWidth = ((BitmapSource) devicePoolImage.BitmapImage).PixelWidth;
            int bitmapHeight = ((BitmapSource) devicePoolImage.BitmapImage).PixelHeight;

            GeometryLayer geometryLayer = new GeometryLayer(baseWidth, baseHeight, bitmapWidth, bitmapHeight, layerPosX, layerPosY, baseScale);

            _material = new DiffuseMaterial(devicePoolImage.ImageBrush);
            _geometryModel = new GeometryModel3D();
            _geometryModel.Geometry = geometryLayer.mesh;
            _geometryModel.Material = _material;
            _geometryModel.BackMaterial = null;

            _alpha = 1.0f;

            _layerGroup.Children.Add(_geometryModel);
        }

        public void SetVisible()
        {
            _fadeAlpha = 1.0f;
            _fadeIn = true;
            UpdateAlphaAndDarkness();
        }

        public void SetInvisible()
        {
            _fadeAlpha = 0.0f;
            _fadeIn = false;
            UpdateAlphaAndDarkness();
        }

        public void FadeIn()
        {
            _fadeIn = true;
        }

        public void FadeOut()
        {
            _fadeIn = false;
        }

        public void SetDark(bool dark)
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

            UpdateAlphaAndDarkness();
        }

        public void FadeToDark()
        {
            _fadeToDarkness = true;
        }

        public void FadeToLight()
        {
            _fadeToDarkness = false;
        }

        /// <summary>
        /// Returns true on waiting frames as well as on frames that moved a value, and false only
        /// when every value has reached its target.
        /// </summary>
        public bool UpdateFade(float deltaTime)
        {
            bool updated = false;

            bool darkTodo = _fadeToDarkness && _fadeDarkness < 1.0f;
            bool lightTodo = !_fadeToDarkness && _fadeDarkness > 0.0f;
            bool fadeInTodo = _fadeIn && _fadeAlpha < 1.0f;
            bool fadeOutTodo = !_fadeIn && _fadeAlpha > 0.0f;

            // With nothing to do the delay counter is cleared, so the next requested fade waits
            // the full delay again. A new target set while a fade is running does not restart the
            // delay, because the counter is cleared only here.
            if (!darkTodo && !lightTodo && !fadeInTodo && !fadeOutTodo)
            {
                if (_fadeDelay > 0.0f) 
                {
                    _fadeDelay = 0.0f;
                }
                return false;
            }

            // Waiting frames add deltaTime and return without changing any value. With _delayTime
            // 0.25 and frames of 0.1, the first three calls raise the counter to 0.3 and the
            // fourth starts fading. A _delayTime of 0 still holds one frame because 0 <= 0, while
            // a negative one skips the wait.
            if (_fadeDelay <= _delayTime) 
            {
                _fadeDelay += deltaTime;
                return true;
            }

            // With _fadeTime 0.5, a 0.1 frame moves a value by 0.2 before clamping.
            if (darkTodo)
            {
                _fadeDarkness += deltaTime * (1.0f / _fadeTime);
                if (_fadeDarkness > 1.0f)
                {
                    _fadeDarkness = 1.0f;
                }
                updated = true;
            }
            if (lightTodo)
            {
                _fadeDarkness -= deltaTime * (1.0f / _fadeTime);
                if (_fadeDarkness < 0.0f)
                {
                    _fadeDarkness = 0.0f;
                }
                updated = true;
            }

            if (fadeInTodo)
            {
                _fadeAlpha += deltaTime * (1.0f / _fadeTime);
                if (_fadeAlpha > 1.0f)
                {
                    _fadeAlpha = 1.0f;
                }
                updated = true;
            }
            if (fadeOutTodo)
            {
                _fadeAlpha -= deltaTime * (1.0f / _fadeTime);
                if (_fadeAlpha < 0.0f)
                {
                    _fadeAlpha = 0.0f;
                }
                updated = true;
            }

            if (updated)
            {
                UpdateAlphaAndDarkness();
            }
            return updated;
        }

        /// <summary>
        /// Gray runs from 255 at darkness 0 to DarkColor at 1, and alpha becomes a byte by
        /// truncation. At alpha 0 the model leaves the group while the group stays attached to its
        /// parent; any positive alpha puts the model back.
        /// </summary>
        private void UpdateAlphaAndDarkness()
        {
            float alpha = _alpha * _fadeAlpha;
            byte gray = (byte)((1.0f - _fadeDarkness) * (255.0f - DarkColor) + DarkColor);
            _material.Color = Color.FromArgb((byte)(alpha * 255), gray, gray, gray);
            if (alpha <= 0.0f)
            {
                if (_layerGroup.Children.Contains(_geometryModel))
                {
                    _layerGroup.Children.Remove(_geometryModel);
                }
            }
            else
            {
                if (!_layerGroup.Children.Contains(_geometryModel))
                {
                    _layerGroup.Children.Add(_geometryModel);
                }
            }
        }

        /// <summary>
        /// Setting Alpha applies at once and leaves the fade values and delay counter as they are.
        /// </summary>
        public float Alpha
        {
            get => _alpha;
            set
            {
                _alpha = value;
                UpdateAlphaAndDarkness();
            }
        }

        public void AddToGroup(Model3DGroup modelGroup)
        {
            modelGroup.Children.Add(_layerGroup);
        }
    }
}
