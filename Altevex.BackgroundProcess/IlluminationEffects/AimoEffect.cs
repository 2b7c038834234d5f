/*
 * Animated effect: on each Update it samples a LightContainer for the colour of every pixel, then
 * moves the lights and periodically advances to the next colour. The container is built once in
 * the constructor, from the effect colours and the frame size at that moment.
 */
using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo;
using Altevex.SharedCore;

namespace Altevex.BackgroundProcess.IlluminationEffects
{
    using System.Collections.Generic;
    using System.Drawing;
    using Abstractions;
    using Aimo;
    using Aimo.Extensions;

    public class AimoEffect : EffectBase
    {
        private const int FramesUntilColorUpdate = 5;
        private LightContainer _lights;
        private int _framesSinceLastColorUpdate;

        public AimoEffect() : this(ColorExtensions.AllColorsInList(180))
        {
            
        }
        
        public AimoEffect(List<Color> effectColors)
        {
            EffectColors = effectColors;
            _lights = new LightContainer(EffectColors,  FrameSize);
        }
        
        /// <summary>
        /// The frame is filled before MoveLights, so each frame shows the light positions from
        /// before this update's move.
        /// </summary>
        public override void Update()
        {
            for (int x = 0; x < FrameSize.Width; x++)
            {
                for (int y = 0; y < FrameSize.Height; y++)
                {
                    var color = _lights.GetColorAtPoint(new Point(x, y));
                    ColorFrame[x, y] = color;
                }
            }

            _lights.MoveLights();
            UpdateColors();
        }

        private void UpdateColors()
        {
            // Because the check is "greater than 5" and the increment follows it, the first colour
            // change happens on the 7th Update and then on every 6th. Calls 1 to 6 raise the
            // counter from 0 to 6; call 7 sees 6, resets it to 0 and increments it to 1.
            if (_framesSinceLastColorUpdate > FramesUntilColorUpdate)
            {
                _framesSinceLastColorUpdate = 0;
                _lights.NextColor();
            }
            _framesSinceLastColorUpdate ++;
        }

        /// <summary>
        /// A new capabilities object is built on every read.
        /// </summary>
        public override SoftwareLightEffectConfigurationCapabilities Capabilities => new ()
        {
            CanTakeEvents = true, 
            IsBrightnessConfigurable = true, 
            IsColorConfigurable = false, 
            IsSpeedConfigurable = false
        };
    }
}
