/*
 * Holds the effect's Light objects and forwards each call to them under the threadLock shared with
 * AimoEffect. For each pixel it picks the nearest light and returns that light's colour.
 * UpdatePIDs rebuilds the array for a new device list, and both branches create exactly one light.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect
{
    public class LightContainer : IEffect
    {
        private Light[] lights;
        /// <summary>
        /// Reused on every pixel lookup to hold each light's distance, keyed by its array index.
        /// </summary>
        private Dictionary<int, double> lightIdxDistanceDict = new Dictionary<int, double>();
        public int NumberOfLights
        {
            get {
                // C# locks are re-entrant, so calling this while already inside the lock in
                // UpdatePIDs does not block.
                lock (_threadLock)
                {
                    var tmp = lights.Length;
                    return tmp;
                }
                    
            }
        }

        private AimoEffect parent;
        private Random rng;

        private object _threadLock;
        private int allColorArrayPos;

        public LightContainer(AimoEffect parent, object threadLock)
        {
            this.parent = parent;
            rng = parent.Rng;
            _threadLock = threadLock;
            UpdatePIDs(parent.Pids);
            allColorArrayPos = rng.Next(0, 179);
        }

        public void UpdatePIDs(int[] pids)
        {
            lock (_threadLock)
            {
                // pids must not be null, because Contains throws on a null sequence.
                if (pids.Contains(0x307A) || pids.Contains(0x3098) || pids.Contains(0x311A))
                {
                    lights = new Light[1];
                }
                else
                {
                    lights = new Light[1];
                }
                Console.WriteLine("LightContainer has {0} lights", NumberOfLights);
                for (int idx = 0; idx < lights.Length; idx++)
                {
                    lights[idx] = new Light(parent);
                    // Every light gets the container's colour index, so their hue cycles stay in
                    // step.
                    lights[idx].AllColorArrayPosition = allColorArrayPos;
                }
                // Clearing the dictionary drops distances left over from an older, larger light
                // array.
                lightIdxDistanceDict.Clear();
            }
        }

        public void MoveLightVivid(float speed = 0)
        {
            lock (_threadLock)
            {
                foreach (var light in lights)
                {
                    // The speed argument is ignored, and every light moves with a fixed modifier
                    // of 0.66.
                    light?.MoveLightVivid(0.66f);
                }
            }
        }

        public Color GetColorAtDistance(double distance)
        {
            Color tmp;
            lock (_threadLock)
            {
                // The distance argument is ignored, and the first light's centre blend is always
                // returned.
                tmp = lights[0].GetColorAtDistance(0);
            }
            return tmp;
        }

        public Color GetColorAtPoint(Point pt, Size maxSize)
        {
            var closestLight = GetClosestLight(pt);
            if (closestLight == null)
            {
                // With no usable light the pixel gets the all-zero default colour.
                return new Color();
            }
            return closestLight.GetColorAtPoint(pt, maxSize);

        }

        /// <summary>
        /// Rotates/Moves all lights about the specified change
        /// </summary>
        /// <param name="change"></param>
        public void MoveBy(int change)
        {
            lock (_threadLock)
            {
                foreach (var light in lights)
                {
                    light?.MoveBy(change);
                }
            }
        }

        public void NextColor()
        {
            lock (_threadLock)
            {
                foreach (var light in lights)
                {
                    light?.NextColor();
                }
            }
        }

        public void CalculateBoundaries()
        {
            lock (_threadLock)
            {
                foreach (var light in lights)
                {
                    light?.CalculateBoundaries();
                }
            }
        }

        private Light GetClosestLight(Point pt)
        {
            Light retLight;
            lock (_threadLock)
            {

                for (int idx = 0; idx < lights.Length; idx++)
                {
                    try
                    {
                        // A null entry in lights causes an early null return instead of a closest
                        // light.
                        lightIdxDistanceDict[idx] = lights[idx].GetDistanceToPoint(pt);
                    }
                    catch (NullReferenceException)
                    {
                        Console.WriteLine("lights[] was null");
                        return null;
                    }
                }

                List<KeyValuePair<int, double>> pairs = lightIdxDistanceDict.ToList();
                // Sorting by ascending distance puts the nearest light first.
                pairs.Sort((pair1, pair2) => pair1.Value.CompareTo(pair2.Value));

                var closestIdx = pairs[0].Key;

                retLight = lights[closestIdx];
            }
            return retLight;
        }
    }
}
