/*
 * Defines the view models behind the light effect list. LightFXControlModel holds the available
 * effects and the commands that set or deactivate one, and each LightFXModel describes one effect.
 * Building a LightFXModel from a LightEffectType fills its display name and icon style through the
 * static lookup methods and starts it inactive. Both lookups return null for types they do not
 * list.
 */
using Altevex.SharedCore.Entities.LightingConfiguration;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    public class LightFXControlModel : BindableBase
    {
        private List<LightFXModel> _availableEffects;
        public List<LightFXModel> AvailableEffects { get => _availableEffects; set => this.SetProperty(ref _availableEffects, value); }

        /// <summary>
        /// Both commands are assigned by the owner of the model and receive the chosen
        /// LightFXModel.
        /// </summary>
        public DelegateCommand<LightFXModel> SetCustomLightEffectCommand { get; set; }
        public DelegateCommand<LightFXModel> DeactivateCustomLightEffectCommand { get; set; }

        public LightFXControlModel() { }
    }

    public class LightFXModel : BindableBase
    {
        private LightEffectType _type;
        private string _name;
        private Style _iconStyle;
        private bool _isActive;

        public LightEffectType Type { get => _type; set => this.SetProperty(ref _type, value); }
        public string Name { get => _name; set => this.SetProperty(ref _name, value); }
        public Style IconStyle { get => _iconStyle; set => this.SetProperty(ref _iconStyle, value); }
        public bool IsActive { get => _isActive; set => this.SetProperty(ref _isActive, value); }

        public LightFXModel() { }

        public LightFXModel(LightEffectType type)
        {
            this.Type = type;
            this.Name = GetEffectNameByType(type);
            this.IconStyle = GetEffectIconStyleByType(type);
            this.IsActive = false;
        }

        /// <summary>
        /// Only ColorWave is treated as not color configurable; every other type, including
        /// unlisted ones, returns true.
        /// </summary>
        public bool IsColorConfigurable
        {
            get
            {
                if (Type == LightEffectType.ColorWave)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Maps a type to its upper-case display label; a type without a case, such as Static,
        /// yields null.
        /// </summary>
        public static string GetEffectNameByType(LightEffectType type)
        {
            string res = null;
            switch (type)
            {
                case LightEffectType.Reactive:
                    res = "REACTIVE";
                    break;
                case LightEffectType.Blinking:
                    res = "BLINKING";
                    break;
                case LightEffectType.Breathing:
                    res = "BREATHE";
                    break;
                case LightEffectType.ColorWave:
                    res = "COLOR WAVE";
                    break;
                case LightEffectType.Wave:
                    res = "HEARTBEAT";
                    break;
            }
            return res;

        }

        /// <summary>
        /// Picks a resource key per type, with Reactive and Blinking sharing one icon, then looks
        /// it up in the application resources. Returns null for unlisted types, when there is no
        /// current Application, or when the resource is missing or is not a Style.
        /// </summary>
        public static Style GetEffectIconStyleByType(LightEffectType type)
        {
            string name = null;
            switch (type)
            {
                case LightEffectType.Reactive:
                    name = "FxPulseIcon";
                    break;
                case LightEffectType.Blinking:
                    name = "FxPulseIcon";
                    break;
                case LightEffectType.Breathing:
                    name = "FxBreathIcon";
                    break;
                case LightEffectType.ColorWave:
                    name = "FxWaveIcon";
                    break;
                case LightEffectType.Wave:
                    name = "FxHeartbeatIcon";
                    break;
            }
            if (name == null) 
            {
                return null;
            }
            return Application.Current?.TryFindResource(name) as Style;
        }
    }
}
