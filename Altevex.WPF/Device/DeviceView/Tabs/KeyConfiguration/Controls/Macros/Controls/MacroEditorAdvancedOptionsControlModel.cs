/*
 * Holds the bindable state of a macro editor's advanced options: a delay value, a fixed-delay
 * switch, a recording flag and an expanded flag. Changes to the delay or the switch are pushed to
 * whatever Action FixedDelayChangedCommand holds, and starting a recording collapses the options.
 */
using System;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Controls
{
    public class MacroEditorAdvancedOptionsControlModel : BindableBase
    {
        private Action<bool> _fixedDelayActivatedChangedCommand;
        
        private int _delayValue;
        
        private bool _isFixedDelayActivated;
        
        private bool _isRecording;

        private bool _isOptionsExpanded;
        
        public MacroEditorAdvancedOptionsControlModel(int delayValue)
        {
            // FixedDelayChangedCommand is still null here, so construction notifies no one.
            DelayValue = delayValue;
        }

        public Action<bool> FixedDelayChangedCommand
        {
            get => _fixedDelayActivatedChangedCommand;
            set => SetProperty(ref _fixedDelayActivatedChangedCommand, value);
        }

        public int DelayValue
        {
            get => _delayValue;
            set
            {
                SetProperty(ref _delayValue, value);
                // Runs after every set, even when the value did not change, and passes the current
                // switch state.
                FixedDelayChangedCommand?.Invoke(IsFixedDelayActivated);
            }
        }

        public bool IsFixedDelayActivated
        {
            get => _isFixedDelayActivated;
            set
            {
                // Runs before the field changes: the argument is the new state, but reading
                // IsFixedDelayActivated inside the callback still gives the old one.
                FixedDelayChangedCommand?.Invoke(value);
                SetProperty(ref _isFixedDelayActivated, value);
            }
        }

        public bool IsRecording
        {
            get => _isRecording;
            set
            {
                // Only true collapses the options; false leaves them as they are.
                if (value) 
                    IsOptionsExpanded = false;
                SetProperty(ref _isRecording, value);
            }
        }

        public bool IsOptionsExpanded
        {
            get => _isOptionsExpanded;
            set => SetProperty(ref _isOptionsExpanded, value);
        }
    }
}
