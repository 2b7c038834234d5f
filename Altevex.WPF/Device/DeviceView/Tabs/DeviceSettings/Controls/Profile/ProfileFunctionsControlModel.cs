/*
 * Holds the state behind one profile's action controls: which confirmation mode is open (rename or
 * delete), whether the profile is the active one, and the name typed for a rename. The Enter
 * commands switch modes, ConfirmCommand applies the open mode, and ResetModeCommand clears it. The
 * actual delete, rename and sibling reset come from commands the owning view model assigns after
 * construction to DeleteCommand, RenameCommand and ResetRenameModeCommand; the constructor wires
 * only the internal commands.
 */
using System;
using Altevex.WPF.Device.DeviceView.Models;
using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.Profile
{
    public class ProfileFunctionsControlModel : BindableBase
    {
        private bool _isConfirmationMode;
        private bool _isRenameMode;
        private bool _isDeleteMode;
        private bool _isActive;
        private DeviceProfileUiModel _profile;
        private string _newName;

        public ProfileFunctionsControlModel(DeviceProfileUiModel profile)
        {
            EnterRenameModeCommand = new DelegateCommand(EnterRenameMode);
            EnterDeleteModeCommand = new DelegateCommand(EnterDeleteMode);
            ResetModeCommand = new DelegateCommand(Reset);
            // ConfirmCommand takes the profile as its parameter instead of reading Profile, so
            // OnConfirmed acts on whatever model the view passes in.
            ConfirmCommand = new DelegateCommand<DeviceProfileUiModel>(OnConfirmed);

            Profile = profile;
        }

        public DelegateCommand EnterRenameModeCommand { get; private set; }
        public DelegateCommand EnterDeleteModeCommand { get; private set; }
        public DelegateCommand<Guid?> DeleteCommand { get; set; }
        public DelegateCommand<DeviceProfileUiModel> RenameCommand { get; set; }
        public DelegateCommand<DeviceProfileUiModel> ConfirmCommand { get; set; }
        public DelegateCommand ResetRenameModeCommand { get; set; }
        public DelegateCommand ResetModeCommand { get; private set; }

        public bool IsConfirmationMode
        {
            get { return _isConfirmationMode; }
            set { SetProperty(ref _isConfirmationMode, value); }
        }

        public bool IsRenameMode
        {
            get { return _isRenameMode; }
            set { SetProperty(ref _isRenameMode, value); }
        }

        public bool IsDeleteMode
        {
            get { return _isDeleteMode; }
            set { SetProperty(ref _isDeleteMode, value); }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set { SetProperty(ref _isActive, value); }
        }

        public DeviceProfileUiModel Profile
        {
            get { return _profile; }
            set { SetProperty(ref _profile, value); }
        }

        public string NewName
        {
            get { return _newName; }
            set { SetProperty(ref _newName, value); }
        }

        public void EnterRenameMode()
        {
            // This first clears the modes and typed names of all sibling profiles, so only one
            // control shows a rename prompt. The owner wires it to its reset loop. It runs without
            // a null check, so it must be assigned before rename mode is entered.
            ResetRenameModeCommand.Execute();
            IsConfirmationMode = true;
            IsRenameMode = true;
            IsDeleteMode = false;
        }

        public void EnterDeleteMode()
        {
            IsConfirmationMode = true;
            IsDeleteMode = true;
            IsRenameMode = false;
        }

        public void Reset()
        {
            IsConfirmationMode = IsDeleteMode = IsRenameMode = false;
            NewName = string.Empty;
        }

        public void OnConfirmed(DeviceProfileUiModel profile)
        {
            // Delete mode forwards only the profile id and returns here, skipping the Reset call
            // below.
            if (IsDeleteMode)
            {
                DeleteCommand?.Execute(profile.ProfileId);
                return;
            }
            // A blank or whitespace-only name skips the rename but still reaches Reset, so
            // confirming with an empty box just closes the prompt.
            if (!string.IsNullOrWhiteSpace(NewName))
            {
                // The name is written onto the passed model before RenameCommand runs, so the
                // handler receives the profile already renamed.
                profile.ProfileName = NewName;
                RenameCommand?.Execute(profile);
            }
            Reset();
        }
    }
}
