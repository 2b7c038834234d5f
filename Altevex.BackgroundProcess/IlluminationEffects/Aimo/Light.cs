/*
 * Moves one light around a frame and colours points by their distance from it. The light glides
 * between random targets in the four corner regions, eased over 2500 ms legs, which MoveLight
 * advances on each call. A point's colour blends the palette entry at the current index into a
 * border entry further along the palette, shifting toward the border as the distance grows.
 * NextColor steps that index, which also changes the border offset.
 */
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo
{
    class Light
    {
        /// <summary>
        /// Replaced in the constructor by one tenth of LongestPossibleTravelLine.
        /// </summary>
        double MinimumTravelDistance = 10;
        private readonly double LongestPossibleTravelLine;
        double _saturationIncreaseForCurrentColor = 1;
        private int _numberOfFramesToTravel;
        private int _currentColorIndex;
        private double _framesTraveled;
        private Random _rng = new Random();
        private Point _positionToTravelTo;
        private Point _startPosition;
        private Size _frameSize;

        public Light(List<Color> colors, Size frameSize)
        {
            EffectColors = colors;
            LongestPossibleTravelLine = new Point(0, 0).DistanceTo(new Point(frameSize));
            MinimumTravelDistance = LongestPossibleTravelLine / 10;
            CurrentPosition = new Point(0, 0);
            // Must be set before RollNewTravelLocation, which reads the frame size to place its
            // targets.
            _frameSize = frameSize;
            _positionToTravelTo = RollNewTravelLocation();
        }
        readonly Stopwatch _stopwatch = new Stopwatch();
        readonly double _millisecondsToTravel = 2500;
        public Point CurrentPosition { get; private set; }
        public float Brightness { get => 0.5f; }
        public Color CenterColor { get => EffectColors[_currentColorIndex]; }
        /// <summary>
        /// Looks ColorWindowWidth entries ahead of the centre colour, wrapping around the palette.
        /// </summary>
        public Color BorderColor { get => EffectColors[(_currentColorIndex + ColorWindowWidth) % EffectColors.Count]; }
        public List<Color> EffectColors { get; set; }
        public double LightCircleRadius { get => LongestPossibleTravelLine / 2; }
        public int ColorWindowWidth
        {
            // Multiplication binds first, so the cast applies to 1 - 15·x², where x =
            // 2·index/count - 1. With 100 colours: index 0 gives 60 - 14 = 46, index 25 gives 60 -
            // 2 = 58, and index 50 gives 61.
            get => 60 + (int)(1 - Math.Pow((2 * ((double)_currentColorIndex / EffectColors.Count)) - 1, 2) * 15);
        }


        public Color GetColorAtPoint(Point pt)
        {
            double distance = CurrentPosition.DistanceTo(pt);
            if (distance <= 0)
                return CenterColor;
            return GetColorAtDistance(distance);
        }

        /// <summary>
        /// A new leg starts on the first call, within 1 unit of the target, or after 2500 ms. The
        /// previous target becomes the new start, so the first leg begins at the target rolled in
        /// the constructor.
        /// </summary>
        public void MoveLight()
        {
            if( !_stopwatch.IsRunning || (CurrentPosition.DistanceTo(_positionToTravelTo) < 1) ||
                _stopwatch.Elapsed.TotalMilliseconds >= _millisecondsToTravel)
            {
                _startPosition = _positionToTravelTo;
                _positionToTravelTo = RollNewTravelLocation();
                _stopwatch.Restart();
            }

            // Fraction of the leg elapsed: 1250 ms gives 0.5.
            double distanceTraveled = _stopwatch.Elapsed.TotalMilliseconds / _millisecondsToTravel;

            int newX = (int)AnimationHelpers.Sinerp(_startPosition.X, _positionToTravelTo.X,  distanceTraveled);
            int newY = (int)AnimationHelpers.Sinerp(_startPosition.Y, _positionToTravelTo.Y,  distanceTraveled);
            CurrentPosition = new Point(newX, newY);
        }

        public void NextColor()
        {
            // Wraps to 0 after the last colour; an empty palette throws on the modulo.
            _currentColorIndex = (_currentColorIndex + 1) % EffectColors.Count();
        }

        /// <summary>
        /// Builds one candidate per corner band, x in 1/5 to 1/3 or 2/3 to 4/5 of the width and y
        /// in 1/10 to 1/4 or 3/4 to 9/10 of the height, with upper bounds exclusive. It keeps only
        /// candidates farther than MinimumTravelDistance from the current position and picks one at
        /// random.
        /// </summary>
        private Point RollNewTravelLocation()
        {
            var randomTargetOptions = new List<Point>()
            {
                new Point(_rng.Next((_frameSize.Width *2)/3, (_frameSize.Width * 4)/5), _rng.Next((_frameSize.Height *3)/4, (_frameSize.Height * 9)/10)),
                new Point(_rng.Next((_frameSize.Width)/5, _frameSize.Width/3), _rng.Next((_frameSize.Height *3)/4, (_frameSize.Height * 9)/10)),
                new Point(_rng.Next((_frameSize.Width)/5, _frameSize.Width/3), _rng.Next(_frameSize.Height/10, _frameSize.Height/4)),
                new Point(_rng.Next((_frameSize.Width *2)/3, (_frameSize.Width * 4)/5), _rng.Next((_frameSize.Height )/10, _frameSize.Height / 4)),
            };
            var toPickFrom = randomTargetOptions.Where(p => p.DistanceTo(CurrentPosition) > MinimumTravelDistance);
            return toPickFrom.ElementAt(_rng.Next(0, toPickFrom.Count()));
        }


        Color GetColorAtDistance(double distanceToCurrentPosition)
        {
            // Weight is 1 at the centre, about 0.707 at half the radius and 0 at or beyond the
            // radius (half the diagonal); it sets the centre colour's alpha, and the border colour
            // gets the remainder.
            double alphaSinWave = Math.Max(0, Math.Cos(distanceToCurrentPosition / LightCircleRadius * (Math.PI / 2)));

            double compAlpha = (1 - alphaSinWave) * 255;
            double realAlpha = alphaSinWave * 255;

            var compColor = Color.FromArgb((int)compAlpha, BorderColor);
            var realColor = Color.FromArgb((int)realAlpha, CenterColor);

            Color color = realColor.BlendByAlpha(compColor);

            return color.Saturate(_saturationIncreaseForCurrentColor, Brightness);
        }
    }
}
