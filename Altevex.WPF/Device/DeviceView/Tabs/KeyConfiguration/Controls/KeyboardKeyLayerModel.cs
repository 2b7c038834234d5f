/*
 * Holds one key's data for one ButtonLayers value: its assignment, the default label chosen for
 * that layer, whether the key switches to that layer and whether it can be assigned there. The
 * constructor fixes the default label, the switch flag and assignability from the keyboard
 * metadata. CurrentLabel derives the shown text from the assignment and falls back to the default
 * label for the not-assigned and not-available markers.
 */
using System.Linq;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models;
using Altevex.AltevexApplication.DeviceMetadata.Models.Keyboard;
using Altevex.SharedCore.Entities.KeyAssignment;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls
{
    public class KeyboardKeyLayerModel : BindableBase
    {
        private IKeyAssignment _keyAssignment;
        private bool _isAssignable;
        private bool _isLayerSwitch;
        private string _defaultLabel;
        
        public IKeyAssignment KeyAssignment
        {
            get => _keyAssignment;
            set
            {
                SetProperty( ref _keyAssignment, value );
                // CurrentLabel is derived from the assignment, so bindings on it are refreshed
                // here.
                RaisePropertyChanged( "CurrentLabel" );
            }
        }
        
        /// <summary>
        /// The assignment is written straight to the field, so no CurrentLabel notification is
        /// raised during construction. Non-primary layers use their own default label when the
        /// metadata has one and otherwise the primary label; for example, an FN layer with no FN
        /// label shows key.DefaultLabel.
        /// </summary>
        public KeyboardKeyLayerModel( KeyboardKey key, ButtonLayers layer, IKeyAssignment currentAssignment )
        {
            _keyAssignment = currentAssignment;
            
            switch( layer )
            {
                case ButtonLayers.Primary:
                    DefaultLabel = key.DefaultLabel;
                    break;
                case ButtonLayers.FN:
                    DefaultLabel = key.DefaultFNLabel ?? key.DefaultLabel;
                    break;
                case ButtonLayers.EasyShift:
                    DefaultLabel = key.DefaultEasyShiftLabel ?? key.DefaultLabel;
                    break;
                case ButtonLayers.Gaming:
                    DefaultLabel = key.DefaultGameModeLabel ?? key.DefaultLabel;
                    break;
                default:
                    DefaultLabel = key.DefaultLabel;
                    break;
            }

            IsLayerSwitch = ( key.KeyLayerSwitch == layer );
            // Primary is always assignable; any other layer is assignable only when it is listed
            // in AdditionalLayers.
            IsAssignable = ( layer == ButtonLayers.Primary ) || key.AdditionalLayers.Contains( layer );
        }

        public bool IsAssignable
        {
            get => _isAssignable;
            set => SetProperty( ref _isAssignable, value );
        }

        public bool IsLayerSwitch
        {
            get => _isLayerSwitch;
            set => SetProperty( ref _isLayerSwitch, value );
        }

        /// <summary>
        /// The markers are compared with ==, and any other assignment shows its FunctionName.
        /// </summary>
        public string CurrentLabel
        {
            get
            {
                if( KeyAssignment == SpecialAssignments.KeyNotAssigned )
                {
                    return DefaultLabel;
                }
                
                if( KeyAssignment == SpecialAssignments.KeyNotAvailable )
                {
                    return DefaultLabel;
                }
                
                return KeyAssignment.FunctionName;
            }
        }

        public string DefaultLabel
        {
            get => _defaultLabel;
            set => SetProperty( ref _defaultLabel, value );
        }
    }
}
