/*
 * Holds the DPI wheel's colors and turns rotation and color requests into WPF animations. Rotation
 * acts on a RotateTransform obtained through the DpiWheel field, which is set from outside. Colors
 * are animated on the two brushes that the view binds to.
 */
using Prism.Mvvm;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.DpiSetting
{
    public class DpiWheelControlModel : BindableBase
    {
        private static readonly QuarticEase WheelRotationEasingFunction = new QuarticEase();
        /// <summary>
        /// Hidden, disabled placeholder; IsVisible and IsEnabled can be set to false only inside
        /// this class.
        /// </summary>
        public static DpiWheelControlModel Invalid = new DpiWheelControlModel()
        {
            IsVisible = false,
            IsEnabled = false
        };

        public IDpiWheelControl DpiWheel;

        private SolidColorBrush _wheelColorBrush;
        private SolidColorBrush _wheelCenterLineColorBrush;

        public SolidColorBrush WheelColorBrush
        {
            get => _wheelColorBrush;
            set => SetProperty(ref _wheelColorBrush, value);
        }

        public SolidColorBrush WheelCenterLineColorBrush
        {
            get => _wheelCenterLineColorBrush;
            set => SetProperty(ref _wheelCenterLineColorBrush, value);
        }

        /// <summary>
        /// Adds degrees to the transform's current angle. NaN input or zero degrees does nothing,
        /// and so does a missing wheel or transform. A positive duration animates with a quartic
        /// ease; otherwise the angle is set at once.
        /// </summary>
        public void RotateWheelByDegrees(double degrees, double milliseconds = 0)
        {
            if (Double.IsNaN(degrees)
                || Double.IsNaN(milliseconds)
                || degrees == 0)
            {
                return;
            }

            double duration = Math.Max(0, milliseconds);
            RotateTransform rotateTransform = DpiWheel?.DpiWheelRotateTransform();
            if(rotateTransform is null)
            {
                return;
            }

            // Angle is read before the running animation is removed, so the target builds on the
            // angle being shown at that moment.
            double to = rotateTransform.Angle + degrees;
            rotateTransform.BeginAnimation(RotateTransform.AngleProperty, null);

            if(duration > 0)
            {
                DoubleAnimation animation = new DoubleAnimation(to, new Duration(TimeSpan.FromMilliseconds(duration)));
                animation.EasingFunction = WheelRotationEasingFunction;
                rotateTransform.BeginAnimation(RotateTransform.AngleProperty, animation);
            }
            else
            {
                rotateTransform.Angle = to;
            }
        }

        /// <summary>
        /// Animates the wheel brush to color. A missing brush is first replaced by a transparent
        /// one, so the color fades in from transparent, and negative durations are clamped to zero.
        /// </summary>
        public void ColorizeWheel(System.Windows.Media.Color color, double milliseconds = 0)
        {
            double duration = Math.Max(0, milliseconds);
            var animation = new ColorAnimation();
            animation.To = color;
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(duration));

            if (WheelColorBrush == null)
            {
                WheelColorBrush = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            }

            WheelColorBrush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
        }

        /// <summary>
        /// Works the same way as ColorizeWheel, but for the center-line brush.
        /// </summary>
        public void ColorizeHandle(System.Windows.Media.Color color, double milliseconds = 0)
        {
            double duration = Math.Max(0, milliseconds);
            var animation = new ColorAnimation();
            animation.To = color;
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(duration));

            if (WheelCenterLineColorBrush == null)
            {
                WheelCenterLineColorBrush = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            }

            WheelCenterLineColorBrush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
        }

        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
    }
}
