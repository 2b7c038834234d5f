using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models;
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models.Enums;
using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Controls
{
    /// <summary>
    /// Records key presses and releases into macro record groups while IsRecording is set. A group
    /// holds the records from the first press until every pressed key is released again; the
    /// delays between records inside a group are records of their own, and the delay after a
    /// group's last release is its GroupDelay. Each delay keeps the measured time (real delay) and
    /// the fixed delay of the editor.
    /// </summary>
    public class MacroRecorderControlModel : BindableBase
    {
        private readonly Stopwatch _realDelayStopwatch = new Stopwatch();
        private readonly HashSet<Key> _pressedKeys = new HashSet<Key>();
        private ObservableCollection<MacroRecordGroup> _macroRecordGroups;
        private bool _isRecording;
        private DelegateCommand _delayGotFocusCommand;

        public MacroRecorderControlModel(ObservableCollection<MacroRecordGroup> macroRecordGroups)
        {
            _macroRecordGroups = macroRecordGroups;
        }

        public ObservableCollection<MacroRecordGroup> MacroRecordGroups
        {
            get => _macroRecordGroups;
            set
            {
                SetProperty(ref _macroRecordGroups, value);
                // A new record list starts without held keys or a running delay.
                _pressedKeys.Clear();
                _realDelayStopwatch.Reset();
            }
        }

        public bool IsRecording
        {
            get => _isRecording;
            set => SetProperty(ref _isRecording, value);
        }

        /// <summary>
        /// Run when a delay field of the records gets the focus.
        /// </summary>
        public DelegateCommand DelayGotFocusCommand
        {
            get => _delayGotFocusCommand;
            set => SetProperty(ref _delayGotFocusCommand, value);
        }

        /// <summary>
        /// Measures the time since the last recorded key event.
        /// </summary>
        public Stopwatch GetRealDelayStopwatch() => _realDelayStopwatch;

        /// <summary>
        /// Records a key event. Returns false for an event that is not recorded: not recording, a
        /// key without a HID code, or the release of a key pressed before recording began. The
        /// auto-repeat of a held key is taken (true) but not recorded again.
        /// </summary>
        public bool RecordKey(KeyEventArgs keyEventArgs, int staticDelay, bool isFixedDelayActivated)
        {
            if (!IsRecording || keyEventArgs == null)
            {
                return false;
            }

            var key = keyEventArgs.Key == Key.System ? keyEventArgs.SystemKey : keyEventArgs.Key;
            var keyMap = KeyMapper.MapKey(key);
            if (keyMap == KeyMapper.KeyMapNotFound)
            {
                return false;
            }

            bool isKeyUp = keyEventArgs.IsUp;
            if (isKeyUp && !_pressedKeys.Contains(key))
            {
                return false;
            }

            if (!isKeyUp && _pressedKeys.Contains(key))
            {
                return true;
            }

            var lastGroup = MacroRecordGroups.LastOrDefault();
            bool hasRecords = lastGroup != null && lastGroup.MacroRecords.Any();

            if (hasRecords)
            {
                var delay = new MacroRecord((int)_realDelayStopwatch.ElapsedMilliseconds, staticDelay, isFixedDelayActivated);
                if (isFixedDelayActivated)
                {
                    delay.ShowStaticDelay();
                }

                if (_pressedKeys.Count > 0)
                {
                    lastGroup.MacroRecords.Add(delay);
                }
                else
                {
                    lastGroup.GroupDelay = delay;
                    lastGroup = null;
                }
            }

            if (lastGroup == null)
            {
                lastGroup = new MacroRecordGroup();
                MacroRecordGroups.Add(lastGroup);
            }

            lastGroup.MacroRecords.Add(new MacroRecord(keyMap.Label, isKeyUp, keyMap.Key, keyMap.IsIcon, keyMap.IsModifier, RecordType.Key));

            if (isKeyUp)
            {
                _pressedKeys.Remove(key);
            }
            else
            {
                _pressedKeys.Add(key);
            }

            _realDelayStopwatch.Restart();
            return true;
        }

        /// <summary>
        /// Gives every delay record the fixed delay and shows it (isStaticDelay true), or shows the
        /// measured delays again with the fixed delay set to the given value.
        /// </summary>
        public void SetDelayForRecords(int delay, bool isStaticDelay)
        {
            foreach (var group in MacroRecordGroups)
            {
                var delayRecords = group.MacroRecords.Where(record => record.RecordType == RecordType.Delay).ToList();
                if (group.GroupDelay != null)
                {
                    delayRecords.Add(group.GroupDelay);
                }

                foreach (var record in delayRecords)
                {
                    record.StaticDelay = delay;
                    if (isStaticDelay)
                    {
                        record.ShowStaticDelay();
                    }
                    else
                    {
                        record.ShowRealDelay();
                    }
                }
            }
        }
    }
}
