/*
 * Runs two lights that share one palette and frame size, moving them and stepping their colours
 * together. A point takes its colour from the nearest light, blended with each farther light's
 * colour according to how far apart the lights are.
 */
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Extensions;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo
{

    public class LightContainer
    {
        const int NumberOfLights = 2;
        
        List<Light> _lights;

        public LightContainer(List<Color> colors, Size frameSize)
        {
            _lights = new List<Light>();
            for (int i = 0; i < NumberOfLights; i++)
            {
                _lights.Add(new Light(colors, frameSize));
            }
        }


        public void MoveLights()
        {
            _lights.ForEach(l => l.MoveLight());
        }


        public Color GetColorAtPoint(Point point)
        {
            // Sorted by distance to the point, so the closest light supplies the base colour.
            var sortedLights = _lights.OrderBy(light => light.CurrentPosition.DistanceTo(point));
            var mainLight = sortedLights.First();
            var color = mainLight.GetColorAtPoint(point);

            for (int i = 1; i < sortedLights.Count(); i++)
            {
                var compLight = sortedLights.ElementAt(i);
                color = GetColorAtDistance(mainLight.CurrentPosition.DistanceTo(compLight.CurrentPosition), color, compLight.GetColorAtPoint(point));
            }
            return color;
        }

        Color GetColorAtDistance(double distance, Color center, Color border)
        {
            // Uses the distance between the lights, not to the point: lights at the same spot keep
            // the main colour, and 18 or more apart the other light's colour fully replaces it. At
            // 9 the weight is about 0.707, giving alphas 180 and 74.
            double alphaSinWave = System.Math.Max(0, System.Math.Cos(distance / 18 * (System.Math.PI / 2)));

            double compAlpha = (1 - alphaSinWave) * 255;
            double realAlpha = alphaSinWave * 255;

            var compColor = Color.FromArgb((int)compAlpha, border);
            var realColor = Color.FromArgb((int)realAlpha, center);

            return realColor.BlendByAlpha(compColor);
        }

        public void NextColor()
        {
            _lights.ForEach(light => light.NextColor());
        }
    }
}
