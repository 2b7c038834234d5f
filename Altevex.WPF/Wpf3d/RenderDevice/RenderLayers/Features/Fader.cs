/*
 * Animates the visibility of one 3D model by easing an alpha factor toward 1 or 0 and a darkness
 * factor toward its target, then writing both into the model's diffuse material colour. Each
 * UpdateFade call first waits out the delay, then advances the pending fades by deltaTime. It
 * returns whether anything is still changing, so the caller knows whether to keep ticking. When
 * the combined alpha reaches 0 the model is removed from its group, and it is added back once
 * alpha rises above 0.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Altevex.WPF.Wpf3d.RenderDevice.RenderLayers.Features.Models;

namespace Altevex.WPF.Wpf3d.RenderDevice.RenderLayers.Features
{
    public class Fader
    {
        private readonly FaderArgs _faderArgs;
        /// <summary>
        /// Grey level reached at full darkness; with no darkness the grey is 102 + 153 = 255.
        /// </summary>
        private const byte DarkColor = 102;

        private float _alpha;
        /// <summary>
        /// Time waited so far before the current fade starts.
        /// </summary>
        private float _fadeDelay;
        private bool _fadeIn = true;
        private float _fadeDarkness;
        private bool _fadeToDarkness;
        private float _fadeAlpha = 1f;
        
        public Fader(FaderArgs faderArgs)
        {
            _faderArgs = faderArgs ?? throw new ArgumentNullException(nameof(faderArgs));
            _alpha = 1f;
        }
        
        public bool UpdateFade(float deltaTime)
        {
            bool fading = false;
            bool darknessBrightening = _fadeToDarkness && _fadeDarkness < 1f;
            bool darknessDarkening = !_fadeToDarkness && _fadeDarkness > 0f;
            bool fadeIn = _fadeIn && _fadeAlpha < 1f;
            bool fadeOut = !_fadeIn && _fadeAlpha > 0f;

            // Check if we are fading.
            if (!darknessBrightening && !darknessDarkening && !fadeIn && !fadeOut)
            {
                // We've finished fading. Check if we need to clear the fade delay.
                if (_fadeDelay > 0)
                {
                    // Cleared once every fade has finished, so the next fade waits out the delay
                    // again.
                    _fadeDelay = 0;
                }

                return false;
            }

            // Wait until the fade delay has passed before fading.
            if (_fadeDelay <= _faderArgs.DelayTime)
            {
                // Because the test uses <=, even a DelayTime of 0 spends one update here. While
                // waiting, the factors don't change.
                _fadeDelay += deltaTime;
                return true;
            }

            if (darknessBrightening)
            {
                // Each step is deltaTime / FadeTime, so a fade lasts FadeTime. With FadeTime 0 and
                // a positive deltaTime the step is infinite and is clamped, so the fade finishes
                // in one update.
                _fadeDarkness += deltaTime * (1f / _faderArgs.FadeTime);
                if (_fadeDarkness > 1f)
                {
                    _fadeDarkness = 1f;
                }

                fading = true;
            }

            if (darknessDarkening)
            {
                _fadeDarkness -= deltaTime * (1f / _faderArgs.FadeTime);
                if (_fadeDarkness < 0f)
                {
                    _fadeDarkness = 0f;
                }

                fading = true;
            }

            if (fadeIn)
            {
                _fadeAlpha += deltaTime * (1f / _faderArgs.FadeTime);
                if (_fadeAlpha > 1f)
                {
                    _fadeAlpha = 1f;
                }

                fading = true;
            }

            if (fadeOut)
            {
                _fadeAlpha -= deltaTime * (1f / _faderArgs.FadeTime);
                if (_fadeAlpha < 0f)
                {
                    _fadeAlpha = 0f;
                }

                fading = true;
            }

            if (fading)
            {
                UpdateAlphaAndDarkness();
            }

            return fading;
        }

        private void UpdateAlphaAndDarkness()
        {
            float finalAlpha = _alpha * _fadeAlpha;
            // Example: darkness 0.5 gives 0.5*153 + 102 = 178.5, truncated to 178.
            var finalDarkness = (byte)((1f - _fadeDarkness) * 153 + DarkColor);
            _faderArgs.DiffuseMaterial.Color = System.Windows.Media.Color.FromArgb((byte)(finalAlpha * 255), finalDarkness, finalDarkness, finalDarkness);
            // The Contains checks keep the model from being removed twice or added twice.
            if (finalAlpha <= 0)
            {
                if (_faderArgs.Model3dGroup.Children.Contains(_faderArgs.GeometryModel3d))
                {
                    _faderArgs.Model3dGroup.Children.Remove(_faderArgs.GeometryModel3d);
                }
            }
            else
            {
                if (!_faderArgs.Model3dGroup.Children.Contains(_faderArgs.GeometryModel3d))
                {
                    _faderArgs.Model3dGroup.Children.Add(_faderArgs.GeometryModel3d);
                }
            }
        }

        public float Alpha
        {
            get => _alpha;
            set
            {
                // Takes effect at once, without waiting for UpdateFade.
                _alpha = value;
                UpdateAlphaAndDarkness();
            }
        }

        public void FadeIn()
        {
            // Only sets the direction; UpdateFade moves _fadeAlpha toward it.
            _fadeIn = true;
        }

        public void FadeOut()
        {
            _fadeIn = false;
        }

        public void SetVisible()
        {
            // Jumps straight to the end state and applies it, with no delay or fade.
            _fadeAlpha = 1f;
            _fadeIn = true;
            UpdateAlphaAndDarkness();
        }

        public void SetInvisible()
        {
            _fadeAlpha = 0f;
            _fadeIn = false;
            UpdateAlphaAndDarkness();
        }
    }
}
