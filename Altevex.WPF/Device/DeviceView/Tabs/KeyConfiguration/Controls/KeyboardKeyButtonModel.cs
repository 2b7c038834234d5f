/*
 * Models one key drawn on the keyboard layout, with its geometry scaled by ScaleX and ScaleY and
 * one KeyboardKeyLayerModel per ButtonLayers value in Layers. The caller picks a layer with
 * SetKeyAssignmentLayer, which reads that layer's label and assignability, clears selection and
 * resets InteractionState before taking one state step. Hover, other-key hover, other-key
 * selection and DraggedAssignment are set from outside, and UpdateInteractionState must then be
 * called again, since it moves InteractionState by at most one transition per call.
 * SetKeyAssignment writes a dropped assignment into the current layer's model, and
 * ToggleSelectionIfPossible flips selection in the states that allow it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Altevex.AltevexApplication.DeviceMetadata.Models.Keyboard;
using Altevex.SharedCore.Entities.KeyAssignment;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls
{
    /// <summary>
    /// States of the per-key state machine in UpdateInteractionState; the Hover states mean the
    /// pointer is on this key, the Dimmed states are mostly entered when another key is hovered,
    /// and the Available states mark a key that can take the assignment being dragged.
    /// </summary>
    public enum KeyInteractionState
    {
        Inactive,
        Idle,
        IdleHover,
        IdleDimmed,
        Selected,
        Modified,
        ModifiedHover,
        ModifiedDimmed,
        Available,
        AvailableHover,
        AvailableDimmed,
        AssignSuccess,
        CurrentLayer,
        AssignError
    }

    public class KeyboardKeyButtonModel : BindableBase
    {
        public delegate void MouseEvent( KeyboardKeyButtonModel key );
        
        private int _id;
        /// <summary>
        /// Starts true so a key with no entry for the current layer stays enabled, because
        /// UpdateKeyLabelAndAbility only writes IsEnabled when that layer exists.
        /// </summary>
        private bool _isEnabled = true;
        /// <summary>
        /// When set, the Gaming layer accepts only assignments whose IsRemap is true, both for drag
        /// availability and in SetKeyAssignment.
        /// </summary>
        private bool _gameModeRemapOnly;
        private double _width;
        private double _height;
        private double _positionX;
        private double _positionY;
        /// <summary>
        /// Scales start at 1.0, so Width, Height and the positions read back unscaled until a scale
        /// is set.
        /// </summary>
        private double _scaleX = 1.0;
        private double _scaleY = 1.0;
        private KeyboardKeyType _keyType;
        private string _visibleLabel;
        
        private KeyInteractionState _interactionState;
        private ButtonLayers _currentLayer;
        private IKeyAssignment _draggedAssignment;

        private bool _isSelected;

        private bool _mouseHover;
        private bool _otherMouseHover;
        private bool _otherIsSelected;

        /// <summary>
        /// These are public delegate fields rather than events, so any code holding the model can
        /// replace or invoke them; each handler is passed a key model.
        /// </summary>
        public MouseEvent OnMouseEnter;
        public MouseEvent OnMouseLeave;

        public int Id
        {
            get => _id;
            set => SetProperty( ref _id, value );
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty( ref _isEnabled, value );
        }

        public bool GameModeRemapOnly
        {
            get => _gameModeRemapOnly;
            set => SetProperty( ref _gameModeRemapOnly, value );
        }
        
        /// <summary>
        /// The getter returns the stored size times ScaleX, but the setter stores its value
        /// unscaled: with 50 stored and ScaleX 2, Width reads 100, and writing that 100 back makes
        /// it read 200.
        /// </summary>
        public double Width
        {
            get => _width * ScaleX;
            set => SetProperty( ref _width, value );
        }

        public double Height
        {
            get => _height * ScaleY;
            set => SetProperty( ref _height, value );
        }

        /// <summary>
        /// Follows the same rule as Width: reads are scaled by ScaleX, writes are stored unscaled.
        /// </summary>
        public double PositionX
        {
            get => _positionX * ScaleX;
            set => SetProperty( ref _positionX, value );
        }

        public double PositionY
        {
            get => _positionY * ScaleY;
            set => SetProperty( ref _positionY, value );
        }

        public double ScaleX
        {
            // Negative scales read as 0, so the scale alone can never turn the scaled Width or
            // PositionX negative.
            get => Math.Max( _scaleX, 0 );
            set
            {
                // Width and PositionX are raised after the store because both getters multiply by
                // ScaleX; they are raised even when SetProperty finds the value unchanged.
                SetProperty( ref _scaleX, value );
                RaisePropertyChanged( "Width" );
                RaisePropertyChanged( "PositionX" );
            }
        }

        public double ScaleY
        {
            get => Math.Max( _scaleY, 0 );
            set
            {
                // Height and PositionY depend on ScaleY in the same way, so they are raised after
                // every set.
                SetProperty( ref _scaleY, value );
                RaisePropertyChanged( "Height" );
                RaisePropertyChanged( "PositionY" );
            }
        }

        public KeyboardKeyType KeyType
        {
            get => _keyType;
            set => SetProperty( ref _keyType, value );
        }

        public string VisibleLabel
        {
            get => _visibleLabel;
            set => SetProperty( ref _visibleLabel, value );
        }
        
        /// <summary>
        /// Every read goes through a ContainsKey check, and a null dictionary counts as a missing
        /// layer. A key lacking the current layer therefore keeps its label and IsEnabled, and is
        /// never modified, available or assignable.
        /// </summary>
        public Dictionary<ButtonLayers, KeyboardKeyLayerModel> Layers { get; set; } 

        /// <summary>
        /// Only ResetKeyState, SetKeyAssignment and UpdateInteractionState change this value.
        /// </summary>
        public KeyInteractionState InteractionState
        {
            get => _interactionState;
            private set => SetProperty( ref _interactionState, value );
        }
        
        /// <summary>
        /// Changed only by SetKeyAssignmentLayer, which also resets the key and takes one state
        /// step.
        /// </summary>
        public ButtonLayers CurrentLayer
        {
            get => _currentLayer;
            private set => SetProperty( ref _currentLayer, value );
        }

        public IKeyAssignment DraggedAssignment
        {
            get => _draggedAssignment;
            // Setting this only refreshes IsEnabled; InteractionState stays where it is until
            // UpdateInteractionState runs. Setting it to null restores IsEnabled and the label
            // from the current layer.
            set
            {
                SetProperty( ref _draggedAssignment, value );
                UpdateAvailabilityForDragging();
            }
        }

        /// <summary>
        /// Set to true only by ToggleSelectionIfPossible; cleared there or by ResetKeyState.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            private set => SetProperty( ref _isSelected, value );
        }

        /// <summary>
        /// MouseHover, OtherMouseHover and OtherIsSelected are written from outside and read only
        /// by UpdateInteractionState, so setting them alone changes no state.
        /// </summary>
        public bool MouseHover
        {
            get => _mouseHover;
            set => SetProperty( ref _mouseHover, value );
        }

        public bool OtherMouseHover
        {
            get => _otherMouseHover;
            set => SetProperty( ref _otherMouseHover, value );
        }

        public bool OtherIsSelected
        {
            get => _otherIsSelected;
            set => SetProperty( ref _otherIsSelected, value );
        }

        /// <summary>
        /// Deselecting always succeeds. Selecting is allowed only from Inactive, IdleHover or
        /// ModifiedHover, so a key in Idle without the pointer on it, or in Available during a
        /// drag, returns false and stays unselected. Only IsSelected changes here; the matching
        /// state follows on the next UpdateInteractionState, for example IdleHover to Selected.
        /// </summary>
        public bool ToggleSelectionIfPossible()
        {
            if ( IsSelected )
            {
                IsSelected = false;
                return true;
            }

            switch ( InteractionState )
            {
                case KeyInteractionState.Inactive:
                case KeyInteractionState.IdleHover:
                case KeyInteractionState.ModifiedHover:
                    IsSelected = true;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Order matters: CurrentLayer is set first so ResetKeyState reads the new layer's label
        /// and assignability, and the reset to Inactive gives UpdateInteractionState a known start.
        /// From there one call lands on CurrentLayer, Selected, Modified, Idle or Available, or
        /// leaves the key Inactive.
        /// </summary>
        public void SetKeyAssignmentLayer( ButtonLayers layer )
        {
            CurrentLayer = layer;
            ResetKeyState();
            UpdateInteractionState();
        }

        /// <summary>
        /// A key counts as modified when its layer has a default label and the current label
        /// differs from it. CurrentLabel falls back to DefaultLabel for the not-assigned and
        /// not-available markers, so those never count, and a layer whose DefaultLabel is null is
        /// never modified.
        /// </summary>
        private bool IsModified()
        {
            if( Layers?.ContainsKey(CurrentLayer) ?? false )
            {
                var layerModel = Layers[CurrentLayer];
                return ( layerModel.DefaultLabel != null ) && ( layerModel.CurrentLabel != layerModel.DefaultLabel );
            }

            return false;
        }

        /// <summary>
        /// True when the key's entry for the current layer is a layer switch on any layer but
        /// Primary, or, on EasyShift, when its Gaming entry is a switch. For example, the key whose
        /// KeyLayerSwitch is FN reports true while FN is the current layer.
        /// </summary>
        private bool IsCurrentLayer()
        {
            // Layers[Gaming] is read only when present, so in EasyShift a key whose Layers lacks
            // Gaming is not treated as the Gaming switch.
            return ( Layers?.ContainsKey( CurrentLayer ) ?? false ) && ( ( Layers[CurrentLayer].IsLayerSwitch &&
                                                                           ( CurrentLayer != ButtonLayers.Primary ) ) ||
                                                                         ( ( CurrentLayer == ButtonLayers.EasyShift ) &&
                                                                           Layers.ContainsKey( ButtonLayers.Gaming ) &&
                                                                           ( Layers[ButtonLayers.Gaming].IsLayerSwitch ) ) )
                                                                        ;
        }

        /// <summary>
        /// Refreshes the label and IsEnabled from the current layer, clears both selection flags
        /// and drops to Inactive. Hover flags and DraggedAssignment are kept, so a following
        /// UpdateInteractionState still sees an active drag.
        /// </summary>
        public void ResetKeyState()
        {
            UpdateKeyLabelAndAbility();
            IsSelected = false;
            OtherIsSelected = false;
            InteractionState = KeyInteractionState.Inactive;
        }

        /// <summary>
        /// When the current layer is missing, VisibleLabel and IsEnabled keep whatever values they
        /// held before.
        /// </summary>
        private void UpdateKeyLabelAndAbility()
        {
            if( Layers?.ContainsKey(CurrentLayer) ?? false )
            {
                var layerModel = Layers[CurrentLayer];
                VisibleLabel = layerModel.CurrentLabel;
                IsEnabled = layerModel.IsAssignable;
            }
        }

        /// <summary>
        /// The GameModeRemapOnly rule is checked before IsAssignable: on Gaming with that flag set,
        /// dragging an assignment whose IsRemap is false makes the key unavailable even if the
        /// layer is assignable. With nothing dragged, the result is just the layer's IsAssignable.
        /// </summary>
        private bool IsAvailableForAssignment()
        {
            if( Layers?.ContainsKey(CurrentLayer) ?? false )
            {
                var layerModel = Layers[CurrentLayer];
                if( (CurrentLayer == ButtonLayers.Gaming) &&
                    GameModeRemapOnly &&
                    ( DraggedAssignment != null ) &&
                    !DraggedAssignment.IsRemap )
                {
                    return false;
                }
                
                return layerModel.IsAssignable;
            }

            return false;
        }

        /// <summary>
        /// During a drag, IsEnabled shows whether this key can take the dragged assignment; once
        /// the drag ends, it returns to the layer's own assignability.
        /// </summary>
        private void UpdateAvailabilityForDragging()
        {
            if( DraggedAssignment != null )
            {
                IsEnabled = IsAvailableForAssignment();
            }
            else
            {
                UpdateKeyLabelAndAbility();
            }
        }

        /// <summary>
        /// Returns true only when the current layer exists, passes the Gaming remap rule and is
        /// assignable; when it returns false, nothing is changed. On success the layer model holds
        /// the new assignment, the label follows it and the state becomes AssignSuccess.
        /// </summary>
        public bool SetKeyAssignment( IKeyAssignment keyAssignment )
        {
            if( Layers?.ContainsKey(CurrentLayer) ?? false )
            {
                var layerModel = Layers[CurrentLayer];
                if( (CurrentLayer == ButtonLayers.Gaming) &&
                    GameModeRemapOnly &&
                    ( keyAssignment != null ) &&
                    !keyAssignment.IsRemap )
                {
                    return false;
                }
                
                if( layerModel.IsAssignable )
                {
                    layerModel.KeyAssignment = keyAssignment;
                    VisibleLabel = layerModel.CurrentLabel;
                    InteractionState = KeyInteractionState.AssignSuccess;
                    
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each call makes at most one transition from the current state, driven by
        /// DraggedAssignment, the selection and hover flags and the layer data, so callers must
        /// call again after each input change. Within each state, conditions tested earlier in the
        /// if-chain take priority.
        /// </summary>
        public void UpdateInteractionState()
        {
            switch( InteractionState )
            {
                // With no drag, the checks run in priority order: layer switch, selection,
                // modification, then an enabled key becomes Idle. A key that is disabled or has
                // another key selected stays Inactive. With a drag active, only an available key
                // leaves Inactive.
                case KeyInteractionState.Inactive:
                    if ( DraggedAssignment == null )
                    {
                        if (IsCurrentLayer())
                        {
                            InteractionState = KeyInteractionState.CurrentLayer;
                        }
                        else if ( IsSelected )
                        {
                            InteractionState = KeyInteractionState.Selected;
                        }
                        else if ( IsModified() && !OtherIsSelected)
                        {
                            InteractionState = KeyInteractionState.Modified;
                        }
                        else if ( IsEnabled && !OtherIsSelected )
                        {
                            InteractionState = KeyInteractionState.Idle;
                        }
                    }
                    else
                    {
                        if ( IsAvailableForAssignment() )
                        {
                            InteractionState = KeyInteractionState.Available;
                        }
                    }

                    break;

                // A drag takes precedence, sending the key to Available or Inactive. After that,
                // another key's selection beats hover, and hover on this key beats hover on
                // another key.
                case KeyInteractionState.Idle:
                    if ( DraggedAssignment != null )
                    {
                        if ( IsAvailableForAssignment() )
                        {
                            InteractionState = KeyInteractionState.Available;
                        }
                        else
                        {
                            InteractionState = KeyInteractionState.Inactive;
                        }
                    }
                    else if ( OtherIsSelected )
                    {
                        InteractionState = KeyInteractionState.Inactive;
                    }
                    else if ( MouseHover )
                    {
                        InteractionState = KeyInteractionState.IdleHover;
                    }
                    else if ( OtherMouseHover )
                    {
                        InteractionState = KeyInteractionState.IdleDimmed;
                    }
                    
                    break;

                // Selection wins. Otherwise, when the pointer leaves, the key goes to IdleDimmed
                // if another key is hovered and to Idle if not; while the pointer stays on it,
                // nothing changes.
                case KeyInteractionState.IdleHover:
                    if ( IsSelected )
                    {
                        InteractionState = KeyInteractionState.Selected;
                    }
                    else if ( !MouseHover && OtherMouseHover )
                    {
                        InteractionState = KeyInteractionState.IdleDimmed;
                    }
                    else if ( !MouseHover && !OtherMouseHover)
                    {
                        InteractionState = KeyInteractionState.Idle;
                    }

                    break;

                // While a drag is active, a dimmed idle key makes no transition at all.
                case KeyInteractionState.IdleDimmed:
                    if ( DraggedAssignment != null )
                    {
                        // Dismiss
                    }
                    else if ( OtherIsSelected )
                    {
                        InteractionState = KeyInteractionState.Inactive;
                    }
                    else if ( MouseHover )
                    {
                        InteractionState = KeyInteractionState.IdleHover;
                    }
                    else if ( !MouseHover && !OtherMouseHover )
                    {
                        InteractionState = KeyInteractionState.Idle;
                    }
                    
                    break;
                
                // A drag overrides selection. After deselection, a modified key returns to
                // Modified only when no other key is selected; another key's selection sends it to
                // Inactive, and otherwise it becomes Idle.
                case KeyInteractionState.Selected:
                    if ( DraggedAssignment != null )
                    {
                        if ( IsAvailableForAssignment() )
                        {
                            InteractionState = KeyInteractionState.Available;
                        }
                        else
                        {
                            InteractionState = KeyInteractionState.Inactive;
                        }
                    }
                    else if ( !IsSelected )
                    {
                        if ( IsModified() && !OtherIsSelected)
                        {
                            InteractionState = KeyInteractionState.Modified;
                        }
                        else if ( OtherIsSelected )
                        {
                            InteractionState = KeyInteractionState.Inactive;
                        }
                        else
                        {
                            InteractionState = KeyInteractionState.Idle;
                        }
                    }
                    
                    break;

                // Unlike Idle, an unavailable modified key goes to ModifiedDimmed rather than
                // Inactive during a drag. OtherIsSelected is not checked in this state.
                case KeyInteractionState.Modified:
                    if ( DraggedAssignment != null )
                    {
                        if ( IsAvailableForAssignment() )
                        {
                            InteractionState = KeyInteractionState.Available;
                        }
                        else
                        {
                            InteractionState = KeyInteractionState.ModifiedDimmed;
                        }
                    }
                    else if ( MouseHover )
                    {
                        InteractionState = KeyInteractionState.ModifiedHover;
                    }
                    else if ( OtherMouseHover )
                    {
                        InteractionState = KeyInteractionState.ModifiedDimmed;
                    }

                    break;

                // Mirrors IdleHover with the Modified states: selection first, then the pointer
                // leaving decides between dimmed and plain.
                case KeyInteractionState.ModifiedHover:
                    if ( IsSelected )
                    {
                        InteractionState = KeyInteractionState.Selected;
                    }
                    else if ( !MouseHover && OtherMouseHover )
                    {
                        InteractionState = KeyInteractionState.ModifiedDimmed;
                    }
                    else if ( !MouseHover && !OtherMouseHover )
                    {
                        InteractionState = KeyInteractionState.Modified;
                    }

                    break;

                // DraggedAssignment is not checked here; another key's selection sends the key to
                // Inactive before hover is considered.
                case KeyInteractionState.ModifiedDimmed:
                    if ( OtherIsSelected )
                    {
                        InteractionState = KeyInteractionState.Inactive;
                    }
                    else if ( MouseHover )
                    {
                        InteractionState = KeyInteractionState.ModifiedHover;
                    }
                    else if ( !MouseHover && !OtherMouseHover )
                    {
                        InteractionState = KeyInteractionState.Modified;
                    }

                    break;

                // During a drag, only hover moves the key, to AvailableHover or AvailableDimmed.
                // After the drag ends, selection is checked first, then another key's selection,
                // then modification, and Idle is the fallback.
                case KeyInteractionState.Available:
                    if ( DraggedAssignment != null )
                    {
                        if ( MouseHover )
                        {
                            InteractionState = KeyInteractionState.AvailableHover;
                        }
                        else if ( OtherMouseHover )
                        {
                            InteractionState = KeyInteractionState.AvailableDimmed;
                        }
                    }
                    else
                    {
                        if ( IsSelected )
                        {
                            InteractionState = KeyInteractionState.Selected;
                        }
                        else if ( OtherIsSelected )
                        {
                            InteractionState = KeyInteractionState.Inactive;
                        }
                        else if ( IsModified() )
                        {
                            InteractionState = KeyInteractionState.Modified;
                        }
                        else
                        {
                            InteractionState = KeyInteractionState.Idle;
                        }
                    }
                    
                    
                    break;

                // A finished drag returns the key to Available, which needs one more call to
                // settle, so AvailableHover reaches Idle in two calls.
                case KeyInteractionState.AvailableHover:
                    if ( DraggedAssignment == null )
                    {
                        InteractionState = KeyInteractionState.Available;
                    }
                    else if ( !MouseHover && OtherMouseHover )
                    {
                        InteractionState = KeyInteractionState.AvailableDimmed;
                    }
                    else if ( !MouseHover && !OtherMouseHover )
                    {
                        InteractionState = KeyInteractionState.Available;
                    }

                    break;

                // Behaves like AvailableHover: the end of a drag or the loss of all hover returns
                // the key to Available, and hover on this key makes it AvailableHover.
                case KeyInteractionState.AvailableDimmed:
                    if ( DraggedAssignment == null )
                    {
                        InteractionState = KeyInteractionState.Available;
                    }
                    else if ( MouseHover )
                    {
                        InteractionState = KeyInteractionState.AvailableHover;
                    }
                    else if ( !MouseHover && !OtherMouseHover )
                    {
                        InteractionState = KeyInteractionState.Available;
                    }

                    break;

                // The success state holds while the pointer stays on the key and then becomes
                // Modified without checking IsModified; selection takes priority over both.
                case KeyInteractionState.AssignSuccess:
                    if ( IsSelected )
                    {
                        InteractionState = KeyInteractionState.Selected;
                    }
                    else
                    {
                        if ( !MouseHover )
                        {
                            InteractionState = KeyInteractionState.Modified;
                        }
                    }
                    break;
                // No transition leaves CurrentLayer; the key leaves it only through ResetKeyState,
                // which sets Inactive, or through a successful SetKeyAssignment.
                case KeyInteractionState.CurrentLayer:
                    break;
                default:
                    break;
            }
        }
    }
}
