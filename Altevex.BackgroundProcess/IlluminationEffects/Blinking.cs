/*
 * Fills the whole frame with one color that switches between the current effect color and black,
 * moving to the next effect color each time it goes dark. Timing runs on wall-clock time, stored
 * in _lastCallTime, rather than a frame count.
 */
using Altevex.BackgroundProcess.Abstractions;
using Altevex.SharedCore;

namespace Altevex.BackgroundProcess.IlluminationEffects
{
    using System;
    using Abstractions;
    using Aimo;
    using System.Drawing;

    public class Blinking : EffectBase
    {
        private bool _blinkState;
        private int _colorCounter;
        
        public Blinking()
        {
            
        }
        #region lastCallTime stuff

        private DateTime _lastCallTime = DateTime.Now;
        #endregion

        #region change to deltatime stuff

        private double _baseTime = 2;

        #endregion
        
        public override void Update()
        {
            // The blink interval is in seconds and grows with Speed, so a higher Speed blinks more
            // slowly; for example, Speed 0.5 gives 1 second.
            var blinkLimit = _baseTime * Speed;
            Color c;
            var deltaTime = DateTime.Now - _lastCallTime;
            if (deltaTime.TotalSeconds > blinkLimit)
            {
                _blinkState = !_blinkState;
                _lastCallTime = DateTime.Now;
                // The counter moves on only when switching to black, so the next lit phase shows
                // the next color; with 3 colors, index 2 wraps to 0.
                _colorCounter = _blinkState ? _colorCounter : (_colorCounter + 1) % EffectColors.Count;
            }
            c = _blinkState ? EffectColors[_colorCounter] : Color.Black;
            for (int x = 0; x < FrameSize.Width; x++)
            {
                for (var y = 0; y < FrameSize.Height; y++)
                {
                    ColorFrame[x, y] = c;
                }
            }
        }
        
        /// <summary>
        /// Each read builds a new capabilities object that reports brightness, color and speed as
        /// configurable.
        /// </summary>
        public override SoftwareLightEffectConfigurationCapabilities Capabilities => new ()
        {
            CanTakeEvents = false,
            IsBrightnessConfigurable = true, 
            IsColorConfigurable = true, 
            IsSpeedConfigurable = true,
        };
    }
}
