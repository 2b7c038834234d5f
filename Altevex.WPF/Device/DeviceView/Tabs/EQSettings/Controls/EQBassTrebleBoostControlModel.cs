/*
 * Binds the bass and treble boost controls of the equalizer tab to the headset configurator.
 * Levels are held in percent for the bound sliders, and the level commands divide the slider value
 * by 100 before sending it. The owner multiplies device fractions by 100 when it builds this
 * model. The checked and unchecked commands switch each boost's active state. Setting the level or
 * disabled properties only updates bindings, so the device changes only through the commands.
 */
using System;
using System.Windows;
using Altevex.AltevexApplication.DeviceConfig.Headset;
using Altevex.AltevexApplication.DeviceConfig.Headset.Models;
using Altevex.SharedCore.Entities.DeviceConfiguration;
using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.EQSettings.Controls
{
    public class EQBassTrebleBoostControlModel : BindableBase
    {
        private double _trebleBoostLevel;
        private double _bassBoostLevel;
        /// <summary>
        /// These flags are the inverse of the device's enabled state: true means the boost is off.
        /// </summary>
        private bool _isBassBoostDisabled;
        private bool _isTrebleBoostDisabled;
        private DelegateCommand<RoutedEventArgs> _trebleBoostLevelChangedCommand;
        private DelegateCommand<RoutedEventArgs> _bassBoostLevelChangedCommand;
        private DelegateCommand _trebleBoostCheckedCommand;
        private DelegateCommand _trebleBoostUncheckedCommand;
        private DelegateCommand _bassBoostCheckedCommand;
        private DelegateCommand _bassBoostUncheckedCommand;
        private readonly IHeadsetConfigurator _headsetConfigurator;
        private readonly Guid _deviceId;

        public EQBassTrebleBoostControlModel(IHeadsetConfigurator headsetConfigurator, Guid deviceId,
            bool isBassBoostDisabled, bool isTrebleBoostDisabled, double trebleBoostLevel, double bassBoostLevel)
        {
            _headsetConfigurator = headsetConfigurator;
            _deviceId = deviceId;
            IsBassBoostDisabled = isBassBoostDisabled;
            IsTrebleBoostDisabled = isTrebleBoostDisabled;
            // The levels are assigned before any command exists, so these starting values only
            // seed the bindings and are never sent to the device.
            TrebleBoostLevel = trebleBoostLevel;
            BassBoostLevel = bassBoostLevel;
            TrebleBoostCheckedCommand = new DelegateCommand(TrebleBoostChecked);
            TrebleBoostUncheckedCommand = new DelegateCommand(TrebleBoostUnchecked);
            BassBoostCheckedCommand = new DelegateCommand(BassBoostChecked);
            BassBoostUncheckedCommand = new DelegateCommand(BassBoostUnchecked);
            BassBoostLevelChangedCommand = new DelegateCommand<RoutedEventArgs>(BassBoostLevelChanged);
            TrebleBoostLevelChangedCommand = new DelegateCommand<RoutedEventArgs>(TrebleBoostLevelChanged);
        }

        /// <summary>
        /// async void handler: the command's execution returns at the first await, and any failure
        /// of the configurator call is not reported back through the command.
        /// </summary>
        private async void TrebleBoostLevelChanged(RoutedEventArgs value)
        {
            // OriginalSource must be a boxed double, or the unboxing cast throws
            // InvalidCastException. For example, a slider value of 40 sends LevelValue(0.4).
            await _headsetConfigurator.ChangeTrebleBoostLevel(_deviceId, new LevelValue((double)value.OriginalSource / 100));
        }

        private async void BassBoostLevelChanged(RoutedEventArgs value)
        {
            // Same conversion as the treble handler: the percent is divided by 100 into a fraction
            // before it is sent.
            await _headsetConfigurator.ChangeBassBoostLevel(_deviceId, new LevelValue((double) value.OriginalSource / 100));
        }

        public double TrebleBoostLevel
        {
            get => _trebleBoostLevel;
            set => SetProperty(ref _trebleBoostLevel, value);
        }

        public double BassBoostLevel
        {
            get => _bassBoostLevel;
            set => SetProperty(ref _bassBoostLevel, value);
        }

        public bool IsBassBoostDisabled
        {
            get => _isBassBoostDisabled;
            set => SetProperty(ref _isBassBoostDisabled, value);
        }

        public bool IsTrebleBoostDisabled
        {
            get => _isTrebleBoostDisabled;
            set => SetProperty(ref _isTrebleBoostDisabled, value);
        }

        /// <summary>
        /// Takes the routed event args of the slider's level change, and the handler reads the new
        /// value from OriginalSource.
        /// </summary>
        public DelegateCommand<RoutedEventArgs> TrebleBoostLevelChangedCommand
        {
            get => _trebleBoostLevelChangedCommand;
            set => SetProperty(ref _trebleBoostLevelChangedCommand, value);
        }

        public DelegateCommand<RoutedEventArgs> BassBoostLevelChangedCommand
        {
            get => _bassBoostLevelChangedCommand;
            set => SetProperty(ref _bassBoostLevelChangedCommand, value);
        }

        public DelegateCommand TrebleBoostCheckedCommand
        {
            get => _trebleBoostCheckedCommand;
            set => SetProperty(ref _trebleBoostCheckedCommand, value);
        }

        public DelegateCommand TrebleBoostUncheckedCommand
        {
            get => _trebleBoostUncheckedCommand;
            set => SetProperty(ref _trebleBoostUncheckedCommand, value);
        }

        public DelegateCommand BassBoostCheckedCommand
        {
            get => _bassBoostCheckedCommand;
            set => SetProperty(ref _bassBoostCheckedCommand, value);
        }

        public DelegateCommand BassBoostUncheckedCommand
        {
            get => _bassBoostUncheckedCommand;
            set => SetProperty(ref _bassBoostUncheckedCommand, value);
        }

        private async void TrebleBoostUnchecked()
        {
            // Sends only the active state; IsTrebleBoostDisabled is not changed here.
            await _headsetConfigurator.ChangeTrebleBoostActiveState(_deviceId, ActiveState.Disable);
        }

        private async void TrebleBoostChecked()
        {
            await _headsetConfigurator.ChangeTrebleBoostActiveState(_deviceId, ActiveState.Enable);
        }

        private async void BassBoostUnchecked()
        {
            // Sends only the active state; IsBassBoostDisabled is not changed here.
            await _headsetConfigurator.ChangeBassBoostActiveState(_deviceId, ActiveState.Disable);
        }

        private async void BassBoostChecked()
        {
            await _headsetConfigurator.ChangeBassBoostActiveState(_deviceId, ActiveState.Enable);
        }
    }
}
