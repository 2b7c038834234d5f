/*
 * Shows a name that can be renamed or deleted through an inline confirmation state. Three flags
 * track which state is open: IsConfirmationMode, IsRenameMode and IsDeleteMode. The enter commands
 * set these flags, ResetModeCommand clears them, and ConfirmCommand copies the edited NewName into
 * InputName before clearing them. Every change to NewName is checked case-insensitively against
 * InvalidNameList, and the result sets IsInvalidName and whether ConfirmNameButton is enabled.
 */
using Altevex.Controls.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Altevex.Controls.Molecules
{
    /// <summary>
    /// Interaction logic for NameInputBox.xaml
    /// </summary>
    public partial class NameInputBox : UserControl
    {
        public static readonly DependencyProperty InputNameProperty =
           DependencyProperty.Register(nameof(InputName), typeof(String), typeof(NameInputBox));
        public static readonly DependencyProperty IsConfirmationModeProperty =
          DependencyProperty.Register(nameof(IsConfirmationMode), typeof(Boolean), typeof(NameInputBox));
        public static readonly DependencyProperty IsRenameModeProperty =
          DependencyProperty.Register(nameof(IsRenameMode), typeof(Boolean), typeof(NameInputBox));
        public static readonly DependencyProperty IsDeleteModeProperty =
          DependencyProperty.Register(nameof(IsDeleteMode), typeof(Boolean), typeof(NameInputBox));
        public static readonly DependencyProperty IsActiveProperty =
          DependencyProperty.Register(nameof(IsActive), typeof(Boolean), typeof(NameInputBox));
        /// <summary>
        /// Holds the text being edited, and its change callback NameChanged checks every new value.
        /// </summary>
        public static readonly DependencyProperty NewNameProperty =
           DependencyProperty.Register(nameof(NewName), typeof(String), typeof(NameInputBox), new PropertyMetadata(NameChanged));
        /// <summary>
        /// Defaults to true, unlike the flags above, which default to false.
        /// </summary>
        public static readonly DependencyProperty CanDeleteProperty =
            DependencyProperty.Register(nameof(CanDelete), typeof(Boolean), typeof(NameInputBox), new PropertyMetadata(true));
        /// <summary>
        /// Also defaults to true.
        /// </summary>
        public static readonly DependencyProperty CanEditProperty =
            DependencyProperty.Register(nameof(CanEdit), typeof(Boolean), typeof(NameInputBox), new PropertyMetadata(true));
        public static readonly DependencyProperty IsErrorProperty =
            DependencyProperty.Register(nameof(IsError), typeof(Boolean), typeof(NameInputBox));
        public static readonly DependencyProperty IsShowInformationProperty =
            DependencyProperty.Register(nameof(IsShowInformation), typeof(Boolean), typeof(NameInputBox));
        public static readonly DependencyProperty InformationTextProperty =
            DependencyProperty.Register(nameof(InformationText), typeof(String), typeof(NameInputBox));
        public static readonly DependencyProperty InformationTypeProperty =
            DependencyProperty.Register(nameof(InformationType), typeof(InformationType), typeof(NameInputBox));
        /// <summary>
        /// Names that NewName must not match; when this is null, no name is rejected.
        /// </summary>
        public static readonly DependencyProperty InvalidNameListProperty =
            DependencyProperty.Register(nameof(InvalidNameList), typeof(IEnumerable<String>), typeof(NameInputBox));

        public static readonly DependencyProperty IsInvalidNameProperty =
            DependencyProperty.Register(nameof(IsInvalidName), typeof(Boolean), typeof(NameInputBox));
        public NameInputBox()
        {
            // The four commands are created before InitializeComponent so they already exist when
            // the markup is loaded.
            EnterRenameModeCommand = new RelayCommand(EnterRenameMode);
            EnterDeleteModeCommand = new RelayCommand(EnterDeleteMode);
            ResetModeCommand = new RelayCommand(Reset);
            ConfirmCommand = new RelayCommand(Confirm);
            InitializeComponent();
        }

        public ICommand EnterRenameModeCommand
        {
            get; private set;
        }

        public ICommand EnterDeleteModeCommand
        {
            get;
            private set;
        }

        public ICommand DeleteCommand
        {
            get;  set;
        }

        public ICommand RenameCommand
        {
            get; set;
        }

        public ICommand ConfirmCommand
        {
            get;set;
        }

        /// <summary>
        /// Supplied by the owner and run with this control as its parameter each time rename mode
        /// is entered, before the mode flags change.
        /// </summary>
        public ICommand RestRenameModeCommand
        {
            get; set;
        }

        public ICommand ResetModeCommand
        {
            get; private set;
        }

        public String InputName
        {
            get { return (String)GetValue(InputNameProperty); }
            set { SetValue(InputNameProperty, value); }
        }

        public Boolean IsConfirmationMode
        {
            get { return (Boolean)GetValue(IsConfirmationModeProperty); }
            set { SetValue(IsConfirmationModeProperty, value); }
        }

        public Boolean IsRenameMode
        {
            get { return (Boolean)GetValue(IsRenameModeProperty); }
            set { SetValue(IsRenameModeProperty, value); }
        }

        public Boolean IsDeleteMode
        {
            get { return (Boolean)GetValue(IsDeleteModeProperty); }
            set { SetValue(IsDeleteModeProperty, value); }
        }

        public Boolean IsActive
        {
            get { return (Boolean)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public String NewName
        {
            get { return (String)GetValue(NewNameProperty); }
            set { SetValue(NewNameProperty, value); }
        }

        public Boolean CanDelete
        {
            get { return (Boolean)GetValue(CanDeleteProperty); }
            set { SetValue(CanDeleteProperty, value); }
        }

        public Boolean CanEdit
        {
            get { return (Boolean)GetValue(CanEditProperty); }
            set { SetValue(CanEditProperty, value); }
        }

        public Boolean IsError
        {
            get { return (Boolean)GetValue(IsErrorProperty); }
            set { SetValue(IsErrorProperty, value); }
        }

        public Boolean IsShowInformation
        {
            get { return (Boolean)GetValue(IsShowInformationProperty); }
            set { SetValue(IsShowInformationProperty, value); }
        }

        public String InformationText
        {
            get { return (String)GetValue(InformationTextProperty); }
            set { SetValue(InformationTextProperty, value); }
        }

        public InformationType InformationType
        {
            get { return (InformationType)GetValue(InformationTypeProperty); }
            set { SetValue(InformationTypeProperty, value); }
        }

        public IEnumerable<String> InvalidNameList
        {
            get { return (IEnumerable<String>)GetValue(InvalidNameListProperty); }
            set { SetValue(InvalidNameListProperty, value); }
        }

        public Boolean IsInvalidName
        {
            get { return (Boolean)GetValue(IsInvalidNameProperty); }
            set { SetValue(IsInvalidNameProperty, value); }
        }

        /// <summary>
        /// Rename and delete modes exclude each other: each enter method turns its own flag on and
        /// the other off, and turns IsConfirmationMode on in both cases.
        /// </summary>
        public void EnterRenameMode()
        {
            // The null-conditional call lets rename mode open even when the owner has set no
            // command.
            RestRenameModeCommand?.Execute(this);
            SetValue(IsConfirmationModeProperty, true);
            SetValue(IsRenameModeProperty, true);
            SetValue(IsDeleteModeProperty, false);
        }

        public void EnterDeleteMode()
        {
            SetValue(IsConfirmationModeProperty, true);
            SetValue(IsDeleteModeProperty, true);
            SetValue(IsRenameModeProperty, false);
        }

        public void Reset()
        {
            SetValue(IsConfirmationModeProperty, false);
            SetValue(IsDeleteModeProperty, false);
            SetValue(IsRenameModeProperty, false);
            // Clearing NewName runs NameChanged only if the value was not already empty, and that
            // check can disable the button when InvalidNameList holds an empty entry.
            SetValue(NewNameProperty, string.Empty);
            // Set after clearing NewName so the button ends up enabled whatever that check
            // decided.
            ConfirmNameButton.IsEnabled = true;
        }

        private void Confirm()
        {
            // InputName must take NewName before Reset runs, because Reset empties NewName; in the
            // other order the confirmed name would always be empty.
            SetValue(InputNameProperty, NewName);
            this.Reset();
        }

        private void SetFocus()
        {
            RenameBox.Focus();
        }

        private static void NameChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            NameInputBox control = dependencyObject as NameInputBox;
            // Both sides are lowercased, so with InvalidNameList {"Alpha"} a NewName of "ALPHA" is
            // invalid. A null NewName matches only a null entry, and a null list makes every name
            // valid.
            control.IsInvalidName = control.InvalidNameList != null && control.InvalidNameList.Any(n => n?.ToLower() == control.NewName?.ToLower());
            // The confirm button follows the result after each edit, so a rejected name cannot be
            // confirmed with that button.
            control.ConfirmNameButton.IsEnabled = !control.IsInvalidName;
        }

        private void control_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus moves to RenameBox only when the control loads while rename mode is already
            // on; entering rename mode later does not move focus here.
            if(IsRenameMode)
            {
                SetFocus();
            }
        }
    }
}
