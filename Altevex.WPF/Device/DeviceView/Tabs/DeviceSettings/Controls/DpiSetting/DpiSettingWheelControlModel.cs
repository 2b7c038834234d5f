/*
 * Drives the DPI wheel of a device settings view. It turns knob clicks, wheel drags, step buttons
 * and typed changes into edits of the shared DpiConfigurationModel, updates the wheel, knob and
 * input sub-models to match, and sends each edit through the configuration change bus. Edits reach
 * the view at once and are rolled back on the WPF dispatcher only if the bus reports an error.
 * Drags build up partial DPI changes in two fields until a whole DpiStep is reached. Every value
 * edit goes through ChangeDpiValueBy, which uses LimitDpiValue to keep the level off another
 * level's value and inside the min–max range.
 */
using Altevex.WPF.Device.DeviceView.Models;
using Altevex.WPF.RxBus;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.DpiSetting
{
    public class DpiSettingWheelControlModel : BindableBase
    {
        private const int DpiStepFallbackValue = 50;
        /// <summary>
        /// Wheel rotation, in degrees, that stands for the whole MinValue–MaxValue span, so a DPI
        /// change of the full span turns the wheel 60 degrees.
        /// </summary>
        private const double MaxDegreeRotationRange = 60;
        /// <summary>
        /// Scales the drag angle down before it is converted to DPI, so a 60 degree drag yields
        /// only 30% of the span.
        /// </summary>
        private const double RotationToDpiCoef = 0.3;
        
        /// <summary>
        /// Placeholder with an empty device id and no configuration or bus. It is hidden, and each
        /// sub-model is set to its own Invalid instance.
        /// </summary>
        public static readonly DpiSettingWheelControlModel Invalid = new DpiSettingWheelControlModel(Guid.Empty, null, null)
        {
            Visible = false,
            DpiWheelKnobsControlModel = DpiWheelKnobsControlModel.Invalid,
            DpiValueInputControlModel = DpiValueInputControlModel.Invalid,
            DpiWheelControlModel = DpiWheelControlModel.Invalid,
            DpiDragableAreaControlModel = DpiDragableAreaControlModel.Invalid
        };
        
        public DpiWheelControlModel DpiWheelControlModel
        {
            get => _dpiWheelControlModel;
            set => SetProperty(ref _dpiWheelControlModel, value);
        }

        public DpiValueInputControlModel DpiValueInputControlModel
        {
            get => _dpiValueInputControlModel;
            set => SetProperty(ref _dpiValueInputControlModel, value);
        }

        public DpiConfigurationModel DpiConfigurationModel
        {
            get => _dpiConfigurationModel;
            set => SetProperty(ref _dpiConfigurationModel, value);
        }
        
        public bool Visible
        {
            get => _visible;
            set => SetProperty(ref _visible, value);
        }

        public DpiWheelKnobsControlModel DpiWheelKnobsControlModel
        {
            get => _dpiWheelKnobsControlModel;
            set => SetProperty(ref _dpiWheelKnobsControlModel, value);
        }

        public DpiDragableAreaControlModel DpiDragableAreaControlModel
        {
            get => _dpiDragableAreaControlModel;
            set => SetProperty(ref _dpiDragableAreaControlModel, value);
        }

        /// <summary>
        /// Drag-derived DPI not yet applied; it carries the remainder below one DpiStep from one
        /// drag event to the next.
        /// </summary>
        private int _accumulatedDpiChangeFromRotation = 0;
        /// <summary>
        /// Sign of the previous drag change; a different sign discards the remainder, so reversing
        /// direction starts again from zero.
        /// </summary>
        private int _lastDpiChangeSign = 1;

        private readonly IConfigurationChangeBus _configurationChangeBus;
        private DpiWheelControlModel _dpiWheelControlModel;
        private DpiValueInputControlModel _dpiValueInputControlModel;
        private DpiConfigurationModel _dpiConfigurationModel;
        private bool _visible;
        private Guid _deviceId;
        private DpiWheelKnobsControlModel _dpiWheelKnobsControlModel;
        private DpiDragableAreaControlModel _dpiDragableAreaControlModel;

        public DpiSettingWheelControlModel(
            Guid deviceId,
            DpiConfigurationModel dpiConfigurationModel,
            IConfigurationChangeBus configurationChangeBus)
        {
            _deviceId = deviceId;
            _dpiConfigurationModel = dpiConfigurationModel;
            _configurationChangeBus = configurationChangeBus;

            Visible = true;
            DpiWheelKnobsControlModel = new DpiWheelKnobsControlModel(dpiConfigurationModel)
            {
                DpiKnobSelectedCommand = new DelegateCommand<DpiLevelModel>(OnDpiKnobSelected)
            };

            DpiValueInputControlModel = new DpiValueInputControlModel(
                _dpiConfigurationModel,
                (value) => HandleDpiValueChangeFromInputField(value)
            );

            // Null-conditional reads let a null configuration leave this null, and the wheel then
            // falls back to green.
            DpiLevelModel currentLevel = dpiConfigurationModel?.Levels?.Where(level => level.IsCurrent)?.FirstOrDefault();

            DpiWheelControlModel = new DpiWheelControlModel()
            {
                WheelColorBrush = new System.Windows.Media.SolidColorBrush(currentLevel?.Color ?? System.Windows.Media.Colors.Green),
                WheelCenterLineColorBrush = new System.Windows.Media.SolidColorBrush(currentLevel?.Color ?? System.Windows.Media.Colors.Green)
            };

            // Drag angles reported by the draggable area arrive in OnDpiWheelDraggedByDegrees.
            DpiDragableAreaControlModel = new DpiDragableAreaControlModel(new DelegateCommand<double?>(OnDpiWheelDraggedByDegrees));
        }

        /// <summary>
        /// Replaces the configuration reference and passes it to the knob and input sub-models; the
        /// wheel's color and angle stay as they are.
        /// </summary>
        public void UpdateConfiguration(DpiConfigurationModel dpiConfigurationOptions)
        {
            _dpiConfigurationModel = dpiConfigurationOptions;
            DpiWheelKnobsControlModel.UpdateConfiguration(_dpiConfigurationModel);
            DpiValueInputControlModel.UpdateConfiguratiom(_dpiConfigurationModel);
        }

        private void OnDpiWheelDraggedByDegrees(double? angle)
        {
            int maxDpiValue = _dpiConfigurationModel.Levels.Max(x => x.ValueX);
            int minDpiValue = _dpiConfigurationModel.Levels.Min(x => x.ValueX);

            // Example: with a span of 1000, a 6 degree drag gives 6/60*0.3*1000, about 30 DPI,
            // truncated toward zero.
            int dpiChange = CalculateAngleRotationToDpi(angle.Value, MaxDegreeRotationRange, _dpiConfigurationModel.MinValue, _dpiConfigurationModel.MaxValue, RotationToDpiCoef);

            // A drag that truncates to 0 has sign 0, which also differs from the stored sign and
            // so clears the remainder.
            int changeSign = Math.Sign(dpiChange);
            if (_lastDpiChangeSign != changeSign)
            {
                _accumulatedDpiChangeFromRotation = 0;
                _lastDpiChangeSign = changeSign;
            }

            _accumulatedDpiChangeFromRotation += dpiChange;

            // At most one step is applied per event. Example with DpiStep 50: drags of 30 and 30
            // make 60, so the level rises by 50 with no animation and 10 stays for the next event.
            if (Math.Abs(_accumulatedDpiChangeFromRotation) >= _dpiConfigurationModel.DpiStep)
            {
                ChangeDpiValueBy(_dpiConfigurationModel.DpiStep * changeSign, 0);
                _accumulatedDpiChangeFromRotation -= (_dpiConfigurationModel.DpiStep * changeSign);
            }
        }

        /// <summary>
        /// Makes the clicked knob's level the current one. The view is updated first, then the bus
        /// is asked to switch to level idx; currentLevel and prevIdx are captured for the error
        /// path.
        /// </summary>
        private void OnDpiKnobSelected(DpiLevelModel levelModel)
        {
            int idx = _dpiConfigurationModel.Levels.IndexOf(levelModel);
            DpiLevelModel currentLevel = _dpiConfigurationModel.Levels.Where(level => level.IsCurrent)?.First();
            int prevIdx = _dpiConfigurationModel.Levels.IndexOf(currentLevel);

            // The rotation is computed before the flags change, from the old current value to the
            // new one.
            double rotationDegrees = CalculateRotationDegreesForDpiChange(currentLevel.ValueX, levelModel.ValueX, _dpiConfigurationModel.MinValue, _dpiConfigurationModel.MaxValue, MaxDegreeRotationRange);
            _dpiConfigurationModel.Levels.ForEach(level => level.IsCurrent = false);
            _dpiConfigurationModel.Levels[idx].IsCurrent = true;

            _dpiWheelControlModel.ColorizeWheel(levelModel.Color, 750);
            _dpiWheelControlModel.ColorizeHandle(levelModel.Color, 1000);
            _dpiWheelKnobsControlModel.UpdateKnobsPosition(_dpiConfigurationModel, transition:true, 750);
            _dpiValueInputControlModel.CurrentDpiValueX = levelModel.ValueX;
            _dpiWheelControlModel.RotateWheelByDegrees(rotationDegrees, 1000);

            // The error callback restores the previous current flag, the colors, the knobs and the
            // input value, and it does so through the dispatcher because it touches WPF objects.
            _configurationChangeBus.ChangeDpiLevelConfiguration(_deviceId, idx, new ConfigurationResultHandler<bool>() { onSuccess = _ => { }, onError = error =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _dpiConfigurationModel.Levels.ForEach(level => level.IsCurrent = false);
                    _dpiConfigurationModel.Levels[prevIdx].IsCurrent = true;

                    _dpiWheelControlModel.ColorizeWheel(currentLevel.Color, 750);
                    _dpiWheelControlModel.ColorizeHandle(currentLevel.Color, 1000);
                    _dpiWheelKnobsControlModel.UpdateKnobsPosition(_dpiConfigurationModel, transition: true, 750);
                    _dpiValueInputControlModel.CurrentDpiValueX = currentLevel.ValueX;
                });
            } });
        }

        /// <summary>
        /// Typed changes arrive as a delta and use a slower 600 ms rotation than the step buttons.
        /// </summary>
        private void HandleDpiValueChangeFromInputField(int change)
        {
            ChangeDpiValueBy(change, 600);
        }

        /// <summary>
        /// Maps a DPI change to wheel degrees as (before - after) / span * rotationRange, so
        /// raising DPI gives a negative angle. Example: 800 to 1600 with span 100–16100 (16000) and
        /// range 60 gives -800/16000*60 = -3 degrees. A span of zero or below is replaced by 0.1 to
        /// avoid dividing by zero.
        /// </summary>
        public static double CalculateRotationDegreesForDpiChange(int beforeDpi, int afterDpi, int minDpi, int maxDpi, double rotationRange)
        {
            double dpiDiff = beforeDpi - afterDpi;
            double dpiRange= maxDpi - minDpi;
            if(dpiRange <= 0)
            {
                dpiRange = 0.1;
            }
            return (dpiDiff / dpiRange) * rotationRange;
        }

        /// <summary>
        /// Computes angle / maxDegreeRotationRange * reduceCoef * span, truncated to int, with no
        /// sign flip. A NaN angle yields 0, and only a span of exactly zero is replaced by 0.1.
        /// </summary>
        public static int CalculateAngleRotationToDpi(double angle, double maxDegreeRotationRange, int minDpi, int maxDpi, double reduceCoef = 1)
        {
            if(Double.IsNaN(angle))
            {
                return 0;
            }

            double rotationRangeRelation = angle / maxDegreeRotationRange * reduceCoef;
            double dpiRange = maxDpi - minDpi;
            if (dpiRange == 0)
            {
                dpiRange = 0.1;
            }
            return (int)(rotationRangeRelation * dpiRange);
        }



        public void HandleDpiStepUp()
        {
            // Falls back to 50 when no configuration is set.
            int dpiStep = _dpiConfigurationModel?.DpiStep ?? DpiStepFallbackValue;
            ChangeDpiValueBy(dpiStep, animationInterval: 50);
        }

        public void HandleDpiStepDown()
        {
            int dpiStep = _dpiConfigurationModel?.DpiStep ?? DpiStepFallbackValue;
            ChangeDpiValueBy(-dpiStep, animationInterval: 50);
        }

        /// <summary>
        /// Moves the current level's X value by change within the limits of LimitDpiValue, rotates
        /// the wheel by the matching angle, refreshes knobs and input, then sends a single-level
        /// X-axis change. On error only the value, knobs and input are restored.
        /// </summary>
        private void ChangeDpiValueBy(int change, double animationInterval = 50)
        {
            DpiLevelModel currentLevel = _dpiConfigurationModel.Levels.Where(level => level.IsCurrent).First();
            int minValue = _dpiConfigurationModel.MinValue;
            int maxValue = _dpiConfigurationModel.MaxValue;

            // Sorted values of all levels; LimitDpiValue walks this list to find the neighbours
            // above or below.
            List<int> dpiValues = _dpiConfigurationModel.Levels.OrderBy(item => item.ValueX).Select(item => item.ValueX).ToList();

            // IndexOf returns the first equal value, so when values repeat the index refers to the
            // first of them.
            int limitedDpiValue = LimitDpiValue(dpiValues.IndexOf(currentLevel.ValueX), change, _dpiConfigurationModel.DpiStep, minValue, maxValue, dpiValues);

            // Index in the unsorted Levels list, which is what the bus change refers to.
            int beforeIndex = _dpiConfigurationModel.Levels.IndexOf(currentLevel);
            int beforeDpiValueX = currentLevel.ValueX;
            double rotationDegrees = CalculateRotationDegreesForDpiChange(currentLevel.ValueX, limitedDpiValue, minValue, maxValue, MaxDegreeRotationRange);
            currentLevel.ValueX = limitedDpiValue;

            _dpiWheelControlModel.RotateWheelByDegrees(rotationDegrees, animationInterval);
            _dpiWheelKnobsControlModel.UpdateKnobsPosition(_dpiConfigurationModel, true, 750);
            _dpiValueInputControlModel.CurrentDpiValueX = currentLevel.ValueX;

            var dpiChange = Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange.DpiConfigurationChange.CreateForSingleDpiLevel(
                Altevex.SharedCore.Entities.MouseConfiguration.Configuration.DpiAxis.X,
                new Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange.LevelDpi(beforeIndex, limitedDpiValue));
            _configurationChangeBus.ChangeDpiConfiguration(_deviceId, dpiChange, new ConfigurationResultHandler<bool>() { onSuccess = _ => { }, onError = error =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    currentLevel.ValueX = beforeDpiValueX;
                    _dpiWheelKnobsControlModel.UpdateKnobsPosition(_dpiConfigurationModel, true, 750);
                    _dpiValueInputControlModel.CurrentDpiValueX = currentLevel.ValueX;
                });
            } });
        }

        /// <summary>
        /// Returns the new value for the level at index in the sorted dpiValues. It walks the
        /// neighbours in the direction of change: a candidate short of the next neighbour is
        /// returned at once, one equal to it is pushed a further step, and one beyond it keeps
        /// walking, so a level may pass others. Example: [400, 800, 1600], index 0, change 400,
        /// step 50: 800 equals its neighbour and becomes 850, which is below 1600 and is returned.
        /// </summary>
        public static int LimitDpiValue(int index, int change, int step, int minValue, int maxValue, List<int> dpiValues)
        {
            int currentDpi = dpiValues[index];
            // Zero change returns the current value unchanged.
            if (change == 0)
                return currentDpi;

            int dpiChange = currentDpi + change;

            int idx = index;
            if (change > 0)
            {
                while (idx < dpiValues.Count - 1)
                {
                    idx++;

                    if (dpiChange < dpiValues[idx])
                    {
                        return dpiChange;
                    }
                    
                    if (dpiChange == dpiValues[idx])
                    {
                        dpiChange = dpiChange + step;
                    }
                }
            }
            else
            {
                while (idx > 0)
                {
                    idx--;
                    
                    if (dpiChange > dpiValues[idx])
                    {
                        return dpiChange;
                    }
                    
                    if (dpiChange == dpiValues[idx])
                    {
                        dpiChange = dpiChange - step;
                    }
                }
            }

            
            // Reached only when no neighbour was left to stop at. An out-of-range candidate leaves
            // the value as it was, which gives a zero rotation.
            if (dpiChange >= minValue && dpiChange <= maxValue)
            {
                return dpiChange;
            }

            return currentDpi;
        }
    }
}
