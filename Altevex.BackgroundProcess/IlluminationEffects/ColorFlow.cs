/*
 * Fills the whole frame with a single colour on each Update, stepping through the effect colours
 * at one colour per frame.
 */
using Altevex.BackgroundProcess.Abstractions;
using Altevex.SharedCore;

namespace Altevex.BackgroundProcess.IlluminationEffects
{
    using Abstractions;
    using Aimo;

    public class ColorFlow : EffectBase
    {
        private int _colorCounter;

        public override SoftwareLightEffectConfigurationCapabilities Capabilities => new ()
        {
            CanTakeEvents = false,
            IsBrightnessConfigurable = false, 
            IsColorConfigurable = true, 
            IsSpeedConfigurable = false
        };

        public override void Update()
        {
            var color = EffectColors[_colorCounter];
            // Wraps with modulo, so with 3 colours successive frames use indices 0, 1, 2, 0.
            _colorCounter = (_colorCounter + 1) % EffectColors.Count;

            for (int x = 0; x < FrameSize.Width; x++)
            {
                for (int y = 0; y < FrameSize.Height; y++)
                {
                    ColorFrame[x, y] = color;
                }                
                
            }
        }
        
    }
}
