/*
 * Implements one key of the on-screen keyboard as a Button whose look is driven by template visual
 * states. Setting InteractionState runs a static change callback that maps each enum value to the
 * matching state name, so the state constants must match the names in the XAML template. Dropping
 * an AssignableKeyModel on the key runs the OnKeyAssigned command with the bound key model's Id
 * and the dropped assignment. Pointer or drag entering and leaving are forwarded to the key
 * model's own enter and leave callbacks. Every handler reads KeyboardKey, so that property must be
 * bound before input reaches the button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Altevex.AltevexApplication.DeviceMetadata.Models.Keyboard;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.WPF.Device.DeviceView.Models;
using Prism.Commands;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls
{
    /// <summary>
    /// Interaction logic for KeyboardKeyButton.xaml
    /// </summary>
    [TemplateVisualState(Name = InactiveState, GroupName = "InteractionStates")]
    [TemplateVisualState(Name = IdleState, GroupName = "InteractionStates")]
    [TemplateVisualState(Name = IdleDimmedState, GroupName = "InteractionStates")]
    [TemplateVisualState(Name = AvailableState, GroupName = "InteractionStates")]
    [TemplateVisualState(Name = CurrentLayerState, GroupName = "InteractionStates")]
    [TemplateVisualState(Name = IdleHoverState, GroupName = "InteractionStates")]
    [TemplateVisualState(Name = SelectedState, GroupName = "InteractionStates")]
    [TemplateVisualState(Name = AvailableDimmedState, GroupName = "InteractionStates")]
    [TemplateVisualState(Name = AvailableHoverState, GroupName = "InteractionStates")]
    [TemplateVisualState(Name = ModifiedState, GroupName = "InteractionStates")]
    [TemplateVisualState(Name = ModifiedHoverState, GroupName = "InteractionStates")]
    [TemplateVisualState(Name = ModifiedDimmedState, GroupName = "InteractionState")]
    [TemplateVisualState(Name = AssignSuccessState, GroupName = "InteractionStates")]
    [TemplateVisualState(Name = AssignErrorState, GroupName = "InteractionStates")]
    public partial class KeyboardKeyButton : Button
    {
        /// <summary>
        /// Each name is passed to VisualStateManager.GoToState, and a name with no matching state
        /// in the template makes that call change nothing. Renaming one here needs the same rename
        /// in the XAML.
        /// </summary>
        public const string InactiveState = "InactiveState";
        public const string IdleState = "IdleState";
        public const string IdleDimmedState = "IdleDimmedState";
        public const string AvailableState = "AvailableState";
        public const string CurrentLayerState = "CurrentLayerState";
        public const string IdleHoverState = "IdleHoverState";
        public const string SelectedState = "SelectedState";
        public const string ModifiedState = "ModifiedState";
        public const string ModifiedHoverState = "ModifiedHoverState";
        public const string ModifiedDimmedState = "ModifiedDimmedState";
        public const string AvailableDimmedState = "AvailableDimmedState";
        public const string AvailableHoverState = "AvailableHoverState";
        public const string AssignSuccessState = "AssignSuccessState";
        public const string AssignErrorState = "AssignErrorState";

        /// <summary>Identifies the HoverTime dependency property.</summary>
        public static readonly DependencyProperty HoverTimeProperty = DependencyProperty.Register(
            nameof(HoverTime),
            typeof(TimeSpan),
            typeof(KeyboardKeyButton),
            new PropertyMetadata(TimeSpan.FromMilliseconds(0)));

        /// <summary>Identifies the InteractionState dependency property.</summary>
        public static readonly DependencyProperty KeyButtonStateProperty = DependencyProperty.Register(
            nameof(InteractionState),
            typeof(KeyInteractionState),
            typeof(KeyboardKeyButton),
            new PropertyMetadata(KeyInteractionState.Inactive,
                new PropertyChangedCallback(OnInteractionStateChange)));

        /// <summary>Identifies the KeyboardKey dependency property.</summary>
        public static readonly DependencyProperty KeyboardKeyProperty = DependencyProperty.Register(
            nameof(KeyboardKey),
            typeof(KeyboardKeyButtonModel),
            typeof(KeyboardKeyButton),
            new PropertyMetadata(null));

        /// <summary>
        /// Defaults to KeyboardKeyType.Key when nothing is bound.
        /// </summary>
        public static readonly DependencyProperty KeyTypeProperty = DependencyProperty.Register(
            nameof(KeyType),
            typeof(KeyboardKeyType),
            typeof(KeyboardKeyButton),
            new PropertyMetadata(KeyboardKeyType.Key));

        /// <summary>
        /// Null by default. In that case a drop on the key does nothing, because the drop handler
        /// calls it with a null-conditional call.
        /// </summary>
        public static readonly DependencyProperty OnKeyAssignedProperty = DependencyProperty.Register(
            nameof(OnKeyAssigned),
            typeof(DelegateCommand<Tuple<int, IKeyAssignment>>),
            typeof(KeyboardKeyButton),
            new PropertyMetadata(null));

        public KeyboardKeyButton()
        {
            InitializeComponent();

            // The change callback runs only when InteractionState differs from its current value,
            // and its default is already Inactive. The initial visual state is therefore set here
            // by hand; without it, no state from this group would be applied until the first
            // change to InteractionState.
            VisualStateManager.GoToState(this, InactiveState, true);
        }

        public TimeSpan HoverTime
        {
            get => (TimeSpan)GetValue(HoverTimeProperty);
            set => SetValue(HoverTimeProperty, value);
        }

        /// <summary>
        /// Backed by KeyButtonStateProperty, whose field name differs from this property's name.
        /// The registered name, and so the name XAML bindings use, is InteractionState.
        /// </summary>
        public KeyInteractionState InteractionState
        {
            get => (KeyInteractionState)GetValue(KeyButtonStateProperty);
            set => SetValue(KeyButtonStateProperty, value);
        }

        public KeyboardKeyButtonModel KeyboardKey
        {
            get => (KeyboardKeyButtonModel)GetValue(KeyboardKeyProperty);
            set => SetValue(KeyboardKeyProperty, value);
        }

        public KeyboardKeyType KeyType
        {
            get => (KeyboardKeyType)GetValue(KeyTypeProperty);
            set => SetValue(KeyTypeProperty, value);
        }

        public DelegateCommand<Tuple<int, IKeyAssignment>> OnKeyAssigned
        {
            get => (DelegateCommand<Tuple<int, IKeyAssignment>>)GetValue(OnKeyAssignedProperty);
            set => SetValue(OnKeyAssignedProperty, value);
        }

        /// <summary>
        /// Reads the new value back from the property rather than from e; this gives the same value
        /// because the callback runs after the change is stored. Every transition is animated
        /// (useTransitions true). An enum value without a case leaves the current visual state as
        /// it is.
        /// </summary>
        private static void OnInteractionStateChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and receives the changed object as a DependencyObject, so it
            // is cast before its state is read.
            if (d is KeyboardKeyButton keyboardKeyButton)
            {
                switch (keyboardKeyButton.InteractionState)
                {
                    case KeyInteractionState.Inactive:
                        VisualStateManager.GoToState(keyboardKeyButton, InactiveState, true);
                        break;

                    case KeyInteractionState.Idle:
                        VisualStateManager.GoToState(keyboardKeyButton, IdleState, true);
                        break;

                    case KeyInteractionState.IdleDimmed:
                        VisualStateManager.GoToState(keyboardKeyButton, IdleDimmedState, true);
                        break;

                    case KeyInteractionState.IdleHover:
                        VisualStateManager.GoToState(keyboardKeyButton, IdleHoverState, true);
                        break;

                    case KeyInteractionState.Available:
                        VisualStateManager.GoToState(keyboardKeyButton, AvailableState, true);
                        break;

                    case KeyInteractionState.AvailableDimmed:
                        VisualStateManager.GoToState(keyboardKeyButton, AvailableDimmedState, true);
                        break;

                    case KeyInteractionState.AvailableHover:
                        VisualStateManager.GoToState(keyboardKeyButton, AvailableHoverState, true);
                        break;

                    case KeyInteractionState.CurrentLayer:
                        VisualStateManager.GoToState(keyboardKeyButton, CurrentLayerState, true);
                        break;

                    case KeyInteractionState.Selected:
                        VisualStateManager.GoToState(keyboardKeyButton, SelectedState, true);
                        break;

                    case KeyInteractionState.Modified:
                        VisualStateManager.GoToState(keyboardKeyButton, ModifiedState, true);
                        break;

                    case KeyInteractionState.ModifiedHover:
                        VisualStateManager.GoToState(keyboardKeyButton, ModifiedHoverState, true);
                        break;

                    case KeyInteractionState.ModifiedDimmed:
                        VisualStateManager.GoToState(keyboardKeyButton, ModifiedDimmedState, true);
                        break;

                    case KeyInteractionState.AssignSuccess:
                        VisualStateManager.GoToState(keyboardKeyButton, AssignSuccessState, true);
                        break;

                    case KeyInteractionState.AssignError:
                        VisualStateManager.GoToState(keyboardKeyButton, AssignErrorState, true);
                        break;
                }
            }
        }

        /// <summary>
        /// If the drag carries no AssignableKeyModel, the command still runs, with a null
        /// assignment paired with the key's Id. For example, dropping plain text produces (Id,
        /// null).
        /// </summary>
        private void DropOnKeyboardKey(object sender, DragEventArgs e)
        {
            IKeyAssignment keyAssignment = null;
            if (e.Data.GetDataPresent(typeof(AssignableKeyModel)))
            {
                var assignable = (AssignableKeyModel)e.Data.GetData(typeof(AssignableKeyModel));
                keyAssignment = assignable.KeyAssignment;
            }
            OnKeyAssigned?.Execute(new Tuple<int, IKeyAssignment>(KeyboardKey.Id, keyAssignment));
        }

        private void Button_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Passes the bound model itself to its own callback, so the receiver knows which key
            // was entered. A null callback is skipped, but a null KeyboardKey would throw here.
            KeyboardKey.OnMouseEnter?.Invoke(KeyboardKey);
        }

        private void Button_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            KeyboardKey.OnMouseLeave?.Invoke(KeyboardKey);
        }

        private void Button_DragEnter(object sender, DragEventArgs e)
        {
            // A drag over the key reuses the mouse-enter callback, so the model gets the same
            // enter notification while something is being dragged onto it.
            KeyboardKey.OnMouseEnter?.Invoke(KeyboardKey);
        }

        private void Button_DragLeave(object sender, DragEventArgs e)
        {
            // Mirrors the drag-enter forwarding, so the model receives a leave call to pair with
            // the enter call when a drag leaves without dropping.
            KeyboardKey.OnMouseLeave?.Invoke(KeyboardKey);
        }
    }
}
