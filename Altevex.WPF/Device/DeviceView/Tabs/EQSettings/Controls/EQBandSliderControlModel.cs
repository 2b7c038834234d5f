/*
 * Models one equalizer band slider: it keeps a gain clamped to a range, reads as zero while the
 * band is disabled, and passes value changes and pointer events to callbacks from its owner,
 * tagged with its band id. Setters raise change notifications for the properties that depend on
 * them, so bound views refresh Intensity and TickFrequency together.
 */
using System;
using System.Threading.Tasks;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.EQSettings.Controls
{
    public class EQBandSliderControlModel : BindableBase
    {
        private readonly Func<int, double, Task<bool>> _changeValue;
        private readonly Func<int, int> _mouseEnter;
        private readonly Func<int, int> _mouseLeave;
        /// <summary>
        /// The mouse callbacks are invoked with a null check, so they may be null; _changeValue is
        /// invoked without one.
        /// </summary>
        private readonly Func<int, double, double, int> _mouseMove;

        private double _intensity;
        private bool _enabled;

        private double _intensityMin;
        private double _intensityMax;
        private const double CoarseTickFrequency = 0.5;
        private const double FineTickFrequency = 0.1;

        public EQBandSliderControlModel(int bandId, bool active, double value, double defaultIntensityMin,
            double defaultIntensityMax, Func<int, double, Task<bool>> changeValue, Func<int, int> mouseEnter,
            Func<int, int> mouseLeave, Func<int, double, double, int> mouseMove)
        {
            BandId = bandId;
            Enabled = active;
            IntensityMin = defaultIntensityMin;
            IntensityMax = defaultIntensityMax;
            _changeValue = changeValue;
            // Intensity is assigned after IntensityMin and IntensityMax so the clamp uses the
            // supplied range rather than the default bounds of zero.
            Intensity = value;
            _mouseEnter = mouseEnter;
            _mouseLeave = mouseLeave;
            _mouseMove = mouseMove;
        }

        public int BandId { get; }

        public double Intensity
        {
            // A disabled band reads as 0, but the stored value is kept and shows again once
            // Enabled is set back to true.
            get => _enabled ? _intensity : 0;
            set
            {
                // For example, with a range of -18 to 18, setting 25 stores 18. Math.Clamp throws
                // ArgumentException if IntensityMin is greater than IntensityMax.
                SetProperty(ref _intensity, Math.Clamp(value, IntensityMin, IntensityMax));
                RaisePropertyChanged(nameof(TickFrequency));
            }
        }

        public void RequestEqConfigurationChange()
        {
            // Fire-and-forget on the thread pool: this returns before the change completes, sends
            // the stored _intensity even while disabled, and drops the bool result.
            Task.Run(async () => await _changeValue.Invoke(BandId, _intensity).ConfigureAwait(false));
        }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                SetProperty(ref _enabled, value);
                RaisePropertyChanged(nameof(Intensity));
            }
        }

        public double IntensityMin
        {
            get => _intensityMin;
            set
            {
                SetProperty(ref _intensityMin, value);
                // This only raises a notification; a stored value outside the new bound is not
                // clamped again.
                RaisePropertyChanged(nameof(Intensity));
            }
        }

        public double IntensityMax
        {
            get => _intensityMax;
            set
            {
                SetProperty(ref _intensityMax, value);
                RaisePropertyChanged(nameof(Intensity));
            }
        }

        /// <summary>
        /// Uses the displayed value. For example, 0.6 or a disabled band (0) gives 0.5, while 4
        /// gives 0.1.
        /// </summary>
        public double TickFrequency => Intensity >= -1 && Intensity <= 1 ? CoarseTickFrequency : FineTickFrequency;

        public void OnMouseEnter()
        {
            _mouseEnter?.Invoke(BandId);
        }

        public void OnMouseLeave()
        {
            _mouseLeave?.Invoke(BandId);
        }

        public void OnMouseMove()
        {
            _mouseMove?.Invoke(BandId, RelativePosition(), Intensity);
        }

        private double RelativePosition()
        {
            // Maps the displayed value to a 0..1 position in the range. For example, with -18 to
            // 18 and an intensity of 9: (9 + 18) / 36 = 0.75.
            return (Intensity - _intensityMin) / (_intensityMax - _intensityMin);
        }
    }
}
