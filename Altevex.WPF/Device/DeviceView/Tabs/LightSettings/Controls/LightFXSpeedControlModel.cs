/*
 * Holds the speed value, the selected effect and the commands for a speed control. IsVisible is
 * derived from the effect: it is false when there is no effect or the effect is Static.
 */
using Altevex.SharedCore.Entities.LightingConfiguration;
using Prism.Commands;
using Prism.Mvvm;
using System;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    public class LightFXSpeedControlModel : BindableBase
    {
        private double _speed;
        private LightFXModel _effect;
        private DelegateCommand<double?> _speedChangeCommand;
        private DelegateCommand _removeEffectCommand;

        public double Speed { get => _speed; set => SetProperty(ref _speed, value); }
        public LightFXModel Effect { get => _effect;
            set 
            { 
                // IsVisible depends on Effect, so its change notification is raised here by hand.
                SetProperty(ref _effect, value); 
                RaisePropertyChanged(nameof(IsVisible)); 
            }
        }
        /// <summary>
        /// Assigned by the owner; LightFXSpeedControl executes it with the current Speed.
        /// </summary>
        public DelegateCommand<double?> SpeedChangeCommand { get => _speedChangeCommand; set => SetProperty(ref _speedChangeCommand, value); }
        public DelegateCommand RemoveEffectCommand { get => _removeEffectCommand; set => SetProperty(ref _removeEffectCommand, value); }

        public bool IsVisible
        {
            get
            {
                if (Effect != null && Effect.Type != LightEffectType.Static)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public LightFXSpeedControlModel()
        {

        }
    }
}
