/*
 * Models one moving spot of light over the effect grid and works out the colour of every pixel
 * from its distance to the spot. Colours come from a table of 180 hues. The centre uses the
 * current index and the border uses the hue 45 entries ahead, and the two are mixed with a cosine
 * falloff over a radius of 15. MoveLightVivid glides the spot from startPosition to travelPosition
 * by Hermite interpolation over a random duration, and picks a new target near one of four corners
 * on arrival. MoveBy handles scroll input by rotating or nudging the spot. It then restarts the
 * glide from the new position.
 */
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Extensions;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Helper;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX;
using System;
using System.Drawing;
using System.Text;
using System.Threading;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect
{
    public class Light : IEffect
    {
        private float fInternalSpeed = 1.0f;

        private Color centerColor;
        public bool IsMoving { get; set; }
        public bool IsTransitioning { get => isTransitioning; set => isTransitioning = value; }

        public Color CenterColor
        {
            get
            {
                // The colour index wraps over the 180-entry table. For example, position 185 would
                // read entry 5.
                int k = AllColorArrayPosition % allColors.Length;
                centerColor = allColors[k];
                return centerColor;
            }
            private set
            {

            }
        }

        private Color borderColor;

        public Color BorderColor
        {
            get
            {
                // The border colour is a quarter of the table, 45 hues, ahead of the centre.
                // Position 170 gives entry (170 + 45) % 180 = 35.
                int j = (AllColorArrayPosition + allColors.Length / 4) % allColors.Length;
                borderColor = allColors[j];
                return borderColor;
            }
            private set
            {

            }
        }


        private readonly AimoEffect parent;
        private int radius;
        private Point currentPosition;
        Point startPosition;
        Point travelPosition;

        private Random rng;

        /// <summary>
        /// Time elapsed in the current glide, in the units of timer.DeltaD. It is reset whenever a
        /// new target or duration is set.
        /// </summary>
        float totalTime;

        private int minY;
        private int minX;

        private int maxY;
        private int maxX;

        /// <summary>
        /// Diagonal of the bounds, which scales the glide duration. For 48 by 27 it is about 55.07.
        /// </summary>
        private double longestLineInRect;
        /// <summary>
        /// Zero until the first MoveLightVivid call. That call sees the zero and sets up a
        /// duration.
        /// </summary>
        private double timeScaling;
        private int ticks = 0;
        private double completeDistance;
        private readonly int minTravelDistance;
        private readonly int maxTravelDistance;
        private Color[] allColors;
        private int nextColorMultiplier = 1;
        private Rectangle actualFrameRect;
        private Size actualFrameSize;
        private Size theoreticalFrameSize;
        private Point newPoint;
        private bool isTransitioning = false;
        private int numberofStepsToReachDestination;
        private double distanceToTravelEachStep;
        private int allColorArrayPosition;
        /// <summary>
        /// Stays 0 until NextColor first runs, and is then passed to Saturate for every colour.
        /// </summary>
        private double saturationIncForCurrentColor;

        public int AllColorArrayPosition { get => allColorArrayPosition; set => allColorArrayPosition = value; }

        
        private Helper.Timer timer = new Helper.Timer();
        private System.Text.StringBuilder sb = new StringBuilder();
        /// <summary>
        /// Guards reads and writes of currentPosition in MoveBy.
        /// </summary>
        private Mutex mut = new Mutex();


        public Light(AimoEffect parent)
        {
            this.parent = parent;
            actualFrameRect = parent.actualFrameRect;
            actualFrameSize = parent.actualFrameSize;
            theoreticalFrameSize = parent.size;

            CalculateBoundaries();
            rng = parent.Rng;
            // Next has an exclusive upper bound, so this gives 0 to 178. LightContainer overwrites
            // it right after construction.
            AllColorArrayPosition = rng.Next(0, 179);
            centerColor = Color.FromArgb(1, 0, 0);
            borderColor = Color.FromArgb(0, 1, 0);

            startPosition = new Point(rng.Next(minX, maxX), rng.Next(minY, maxY));
            currentPosition = startPosition;
            radius = 15;
            CreateAllColors();

            // For a 48 by 27 rect this gives 18 and 48.
            minTravelDistance = (int)(Math.Min(actualFrameRect.Height, actualFrameRect.Width) / 1.5);
            maxTravelDistance = Math.Max(actualFrameRect.Height, actualFrameRect.Width);

            // first = true makes the first target (0,0).
            RollNewTravelLocation(minTravelDistance, maxTravelDistance, true);
        }


        private void RotatePoint(ref Point pt, double angle)
        {
            // Sources: -https://answers.unity.com/questions/785525/rotating-2d-point-around-a-centered-on-anotherpoin.html
            //          -http://stackoverflow.com/questions/2259476/rotating-a-point-about-another-point-2d
            //          -https://www.gamedev.net/articles/programming/general-and-gameplay-programming/2d-rotations-r4397/

            var centerX = AimoFX.Engine.GetLedPoint((int)AimoFX.Engine.LedCode.WL_MOD, 0x307A).X;
            // The centre of rotation is built from the X of one LED and the Y of another, both
            // looked up for device 0x307A.
            var centerY = AimoFX.Engine.GetLedPoint((int)AimoFX.Engine.LedCode.WL_LEFT, 0x307A).Y;
            double angleInRadians = (Math.PI * angle) / 180;
            var cosTheta = Math.Cos(angleInRadians);
            var sinTheta = -1.0 * Math.Sin(angleInRadians);
            // This expands to x' = cx + cos·(x−cx) − sin·(y−cy) and y' = cy + sin·(x−cx) +
            // cos·(y−cy). At 90°, the point (cx+1, cy) moves to (cx, cy+1).
            double x = cosTheta * pt.X + sinTheta * pt.Y + centerX - (cosTheta) * centerX - sinTheta * centerY;
            double y = (-sinTheta) * pt.X + cosTheta * pt.Y + centerY + sinTheta * centerX - cosTheta * centerY;

            // The casts truncate toward zero, so repeated rotations can drift by a pixel.
            pt.X = (int)x;
            pt.Y = (int)y;
        }

        public void MoveBy(int change)
        {
            mut.WaitOne();
            Point pt = currentPosition;
            mut.ReleaseMutex();

            // The size of the change picks the action. A change of ±3 rotates by ±15°, ±4 moves
            // one step in Y, and ±5 moves one step in X.
            int ctrl = Math.Abs(change) % 3;
            if (ctrl == 0)
            {
                double angle = 15.0;
                // A change of 0 also gives ctrl 0 and takes the −15° branch. The divisions below
                // therefore never see a zero.
                if (change > 0)
                {
                    RotatePoint(ref pt, angle);
                }
                else
                {
                    RotatePoint(ref pt, -angle);
                }
            }
            else if (ctrl == 1)
            {
                // Only the sign of the change matters, so Y moves by exactly one. Going past the
                // radius beyond either edge wraps Y to the other side.
                pt.Y += change / Math.Abs(change);
                if (pt.Y < 0 - radius)
                {
                    pt.Y = theoreticalFrameSize.Height;
                }
                else if (pt.Y > theoreticalFrameSize.Height + radius)
                {
                    pt.Y = 0;
                }
            }
            else if (ctrl == 2)
            {
                pt.X += change / Math.Abs(change);
                if (pt.X < 0 - radius)
                {
                    pt.X = actualFrameSize.Width + radius;
                }
                else if (pt.X > actualFrameSize.Width + radius)
                {
                    pt.X = 0 - radius;
                }
            }

            mut.WaitOne();
            currentPosition = pt;
            mut.ReleaseMutex();
            // The next glide starts from the moved position, and resetting totalTime restarts the
            // interpolation at the beginning.
            RollNewTravelLocation(minTravelDistance, maxTravelDistance);
            totalTime = 0;
        }

        public void MoveLightVivid(float speedModifier = 1)
        {
            var distance = currentPosition.DistanceTo(travelPosition);

            Console.WriteLine(string.Format("ticks: {0}", ++ticks));

            // With the bounds set to 0 by CalculateBoundaries, minY / 10 is 0. The test then means
            // arrival within one unit, or no duration set yet.
            if (distance < minY / 10f || distance < 1 || timeScaling == 0)
            {
                if (timeScaling != 0)
                    RollNewTravelLocation(minTravelDistance, maxTravelDistance);
                distance = currentPosition.DistanceTo(travelPosition);

                int min = 0;
                int max = 100;
                int multiplier = rng.Next(min, max);
                int min2 = 1800;
                int max2 = 2200;
                int multiplier2 = rng.Next(min2, max2);

                // Worked example: multiplier 50 and multiplier2 2000 give scalingTime (1950)/14 =
                // 139 and constArithmetic 139·28 − 50 = 3842. With a diagonal of 55.07,
                // timeScaling ≈ 139·55.07 − 3842 ≈ 3813.
                int scalingTime = (multiplier2 - multiplier) / 14;

                int constArithmetic = scalingTime * 28 - multiplier;

                timeScaling = scalingTime * longestLineInRect - constArithmetic;
                totalTime = 0;
                ticks = 0;
            }

            // Negative deltas are clamped to 0 so the glide never runs backwards.
            var deltaT = timer.DeltaD;
            if (deltaT < 0)
                deltaT = 0;

            totalTime += (float)deltaT;

            if (speedModifier == 0)
                speedModifier = 1;
            // The interpolation parameter is elapsed time over duration, times the modifier. With
            // the container's 0.66, the glide takes about timeScaling / 0.66 to reach 1.
            var amount = (float)(totalTime / timeScaling) * speedModifier;
            currentPosition = new Point((int)AnimationHelpers.Hermite(startPosition.X, travelPosition.X, amount), (int)AnimationHelpers.Hermite(startPosition.Y, travelPosition.Y, amount));
        }
        public double GetDistanceToPoint(Point pt)
        {
            return currentPosition.DistanceTo(pt);
        }

        public Color GetColorAtDistance(double distance)
        {
            int j = (AllColorArrayPosition + allColors.Length / 4) % allColors.Length;
            int k = AllColorArrayPosition;

            var color1 = allColors[j];
            var color2 = allColors[k];


            // The factor is 1 at the centre and falls to 0 at the radius and beyond. At distance
            // 7.5 it is cos(π/4) ≈ 0.707.
            double distanceFactor = (float)Math.Max(0, Math.Cos(Math.Min(distance, radius) / radius * (Math.PI /2)));

            // The centre hue gets alpha factor·255 and the border hue gets the rest. At distance
            // 7.5 that is 180 and 75.
            var distPlace = Color.FromArgb((int)(distanceFactor * 255), color2);
            var distPlace2 = Color.FromArgb(255 - (int)(distanceFactor * 255), color1);
            Console.WriteLine(string.Format("Distance: {0}\n DistanceFactor: {1}", distance, distanceFactor));
            // The alpha blend is then saturated with the current saturation factor and the
            // parent's brightness.
            return distPlace.BlendByAlpha(distPlace2).Saturate(saturationIncForCurrentColor, parent.Brightness);
        }

        public Color GetColorAtPoint(Point pt, Size maxSize)
        {
            var distance = currentPosition.DistanceTo(pt);
            if (distance < 0)
                Console.ReadKey();
            // A distance of 0 returns the raw centre hue. This skips the blend, saturation and
            // brightness.
            if (!(distance > 0))
                return CenterColor;
            return GetColorAtDistance(distance);
        }

        private void CreateAllColors()
        {
            allColors = new Color[180];
            float incr = 1.0f / 180.0f;


            for (int idx = 0; idx < allColors.Length; idx++)
            {
                // Hue idx/180 runs from 0 up to just under 1, with saturation 1 and value 0.5.
                allColors[idx] = ColorExtensions.GetColorFromHsv(idx * incr, 1, 0.5);
            }
        }
        public void NextColor()
        {
            AllColorArrayPosition += nextColorMultiplier;
            // The index wraps back to 0 whenever it reaches a multiple of 180.
            if (AllColorArrayPosition % allColors.Length == 0)
                AllColorArrayPosition = 0;
            // The saturation factor goes from 1.0 at index 0 toward 0.7 near the end of the table,
            // passing index/180 to Lerp.
            saturationIncForCurrentColor = AnimationHelpers.Lerp(1.0, 0.7, (double)AllColorArrayPosition / allColors.Length);
        }

        private void RollNewTravelLocation(int minimumDistance = 0, int maximumDistance = 300, bool first = false)
        {
            
            // The glide restarts from wherever the light currently is.
            startPosition = currentPosition;
            // There is one candidate area near each corner. For 48 by 27 the X ranges are 32 to 37
            // or 9 to 15, and the Y ranges are 20 to 23 or 2 to 5, since Next's upper bound is
            // exclusive.
            Point[] pts = new Point[]
            {
                new Point(rng.Next(maxX*2/3, maxX*4/5), rng.Next(maxY*3/4, maxY*9/10)),
                new Point(rng.Next(maxX/5, maxX/3), rng.Next(maxY*3/4, maxY*9/10)),
                new Point(rng.Next(maxX/5 , maxX / 3), rng.Next(maxY/10, maxY/4)),
                new Point(rng.Next(maxX * 2 / 3, maxX * 4 / 5), rng.Next(maxY / 10, maxY / 4)),
            };
            if (first)
            {
                newPoint = new Point(0, 0);
                first = false;
            } else
                newPoint = pts[rng.Next(0, 4)];
            
            var distanceX = startPosition.DistanceTo(newPoint);

            // Targets closer than 5 are re-drawn, so the light always travels a visible distance.
            while (distanceX < 5)
            {
                newPoint = pts[rng.Next(0, 4)];
                distanceX = startPosition.DistanceTo(newPoint);
            }


            // completeDistance is measured from the previous target, not from the current
            // position.
            completeDistance = travelPosition.DistanceTo(newPoint);
            travelPosition = newPoint;
        }

        public void CalculateBoundaries()
        {
            try{
                // Both quotients use integer division. A zero width or height throws and is
                // swallowed by the catch, which leaves the old bounds and diagonal in place.
                double helper1 = actualFrameSize.Height / actualFrameSize.Width;
                double helper2 = actualFrameSize.Width / actualFrameSize.Height;
                var sizeDoubleHelper = Math.Max(helper1, helper2) / Math.Min(helper1, helper2);

                if (sizeDoubleHelper < 10)
                //the Aimo lighting array might have a very odd shape, with only one horizontal row. => not a line chart for effect management
                {
                    minX = actualFrameRect.Left;
                    maxX = actualFrameRect.Right;
                    minY = actualFrameRect.Top;
                    maxY = actualFrameRect.Bottom;
                }
                else
                {
                    if (actualFrameSize.Width > actualFrameSize.Height)
                    {
                        if (actualFrameSize.Width < theoreticalFrameSize.Height)
                        {
                            // interchange y and x
                            minX = actualFrameRect.Left;
                            maxX = actualFrameRect.Right;
                            minY = actualFrameRect.Left;
                            maxY = actualFrameRect.Right;

                        }
                        else
                        {
                            minX = actualFrameRect.Left;
                            maxX = actualFrameRect.Right;
                            minY = 1;
                            maxY = theoreticalFrameSize.Height - 1;
                        }
                    }
                    else
                    {
                        if (actualFrameSize.Height < theoreticalFrameSize.Width)
                        {
                            minX = actualFrameRect.Top;
                            maxX = actualFrameRect.Bottom;
                            minY = actualFrameRect.Top;
                            maxY = actualFrameRect.Bottom;

                        }
                        else
                        {
                            minX = 1;
                            maxX = theoreticalFrameSize.Width - 1;
                            minY = actualFrameRect.Top;
                            maxY = actualFrameRect.Bottom;
                        }
                    }
                }

                // These assignments decide the bounds used afterwards: the whole logical frame, 0
                // to 48 by 0 to 27 with the default size.
                minX = 0;
                maxX = theoreticalFrameSize.Width;
                minY = 0;
                maxY = theoreticalFrameSize.Height;

                longestLineInRect = (new Point(minX, minY)).DistanceTo(new Point(maxX, maxY));
                Console.WriteLine(String.Format("Max Distance: {0}", longestLineInRect));
            }
            catch (Exception)
            {
            }
            
        }
    }
}
