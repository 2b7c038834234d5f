/*
 * Backs the device profile panel. It holds the device's profile list, the selected profile and
 * whether the device supports software profiles, and lets the user add, delete and rename
 * profiles. At construction and when adding, it gives each profile's ProfileFunctionsControlModel
 * commands that route back into DeleteProfile, RenameProfile and ResetFunctionsOnDropDownClose.
 * Adding and deleting first call IProfileRequestHandler, then replace DeviceProfiles with a new
 * sequence so bindings are notified, and finally report to the commands supplied by the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Altevex.WPF.Device.DeviceView.Models;
using Prism.Mvvm;
using Altevex.AltevexApplication.DeviceConfig.Profiles;
using Microsoft.Extensions.Logging;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.Profile
{
    /// <summary>
    /// View Model for the device profile control panel
    /// </summary>
    public class ProfileViewControlModel : BindableBase
    {

        /// <summary>
        /// This is the limit CanAddProfile checks; with 5 profiles present the add command is
        /// disabled.
        /// </summary>
        private const int MaxSoftwareProfileCount = 5;
        private readonly Guid _deviceId;
        private readonly IProfileRequestHandler _profileRequestHandler;
        private DeviceProfileUiModel _activeProfile;
        public DelegateCommand<DeviceProfileUiModel> OnActiveProfileChanged;
        public DelegateCommand<Guid?> DeleteCommand;
        public DelegateCommand<DeviceProfileUiModel> RenameCommand;
        private readonly ILogger<ProfileViewControlModel> _logger;
        private IEnumerable<DeviceProfileUiModel> _deviceProfiles;
        private bool _hasSoftwareProfiles;

        /// <summary>
        /// Default constructor to initialize the control model.
        /// </summary>
        public ProfileViewControlModel(DeviceConfigurationUiModel config, IProfileRequestHandler profileRequestHandler, 
                                       DelegateCommand<DeviceProfileUiModel> onActiveProfileChangedCommand, DelegateCommand<Guid?>  deleteCommand,
                                       DelegateCommand<DeviceProfileUiModel> renameCommand, IEnumerable<DeviceProfileUiModel> deviceprofiles, 
                                       ILogger<ProfileViewControlModel> logger
                                       )
        {
            if (profileRequestHandler == null) throw new ArgumentNullException(nameof(profileRequestHandler));
            _deviceId = config.DeviceId;
            // Set through the field, so the initial profile does not execute
            // OnActiveProfileChanged.
            _activeProfile = config.DeviceProfile;
            HasSoftwareProfiles = config.DeviceCapabilities.IsCapableOf("SoftwareProfiles");
            _profileRequestHandler = profileRequestHandler;
            OnActiveProfileChanged = onActiveProfileChangedCommand;
            DeleteCommand = deleteCommand;
            RenameCommand = renameCommand;
            DeviceProfiles = deviceprofiles;
            _logger = logger;

            foreach (var profile in DeviceProfiles)
            {
                profile.ProfileFunctionsControlModel.DeleteCommand = new DelegateCommand<Guid?>(async (Guid? profileId) => await DeleteProfile(profileId));
                profile.ProfileFunctionsControlModel.RenameCommand = new DelegateCommand<DeviceProfileUiModel>(RenameProfile);
                profile.ProfileFunctionsControlModel.ResetRenameModeCommand = new DelegateCommand(ResetFunctionsOnDropDownClose);
                // Marks only the profile equal to the configured active one.
                profile.ProfileFunctionsControlModel.IsActive = profile.Equals(config.DeviceProfile);
            }

            // CanAddProfile is only re-queried when RaiseCanExecuteChanged is called, as done
            // after adding and deleting.
            AddProfileCommand = new DelegateCommand(async () => await AddProfile(), CanAddProfile);
        }

        public DeviceProfileUiModel ActiveProfile
        {
            get { return _activeProfile; }
            set
            {
                // Notifies bindings, then hands the value to the owner's callback on every set,
                // even when the value is unchanged, because SetProperty's result is not checked.
                SetProperty(ref _activeProfile, value);
                OnActiveProfileChanged?.Execute(value);
            }
        }

        public DelegateCommand AddProfileCommand { get; }

        public IEnumerable<DeviceProfileUiModel> DeviceProfiles
        {
            get { return _deviceProfiles; }
            set { SetProperty(ref _deviceProfiles, value); }
        }

        public bool HasSoftwareProfiles
        {
            get => _hasSoftwareProfiles;
            set => SetProperty(ref _hasSoftwareProfiles, value);
        }

        /// <summary>
        /// Checks whether a new profile can be added.
        /// A new profile can be added if there are fewer than MaxSoftwareProfileCount profiles.
        /// </summary>
        public bool CanAddProfile()
        {
            return DeviceProfiles.Count() < MaxSoftwareProfileCount;
        }

        internal void UpdateActiveProfileInViewModel(DeviceProfileUiModel newValue)
        {
            // Unlike the ActiveProfile setter, this updates the selection without executing
            // OnActiveProfileChanged.
            SetProperty(ref _activeProfile, newValue);
        }

        /// <summary>
        /// Add a new profile.
        /// </summary>
        private async Task AddProfile()
        {
            try
            {
                int count = 1;
                string newProfileName;
                do
                {
                    // The suffix starts at count + 1 and rises until unused. For example, with
                    // "Profile 1", "Profile 2" and "Profile 4" it tries "Profile 4", finds it
                    // taken, and settles on "Profile 5".
                    newProfileName = "Profile " + (DeviceProfiles.Count() + count).ToString();
                    count++;
                } while (DeviceProfiles.Any(p => p.ProfileName == newProfileName));
                // ConfigureAwait(true) resumes on the captured synchronization context, where the
                // bound properties below are then set.
                var newProfileId = await _profileRequestHandler.CreateNewProfileForDevice(_deviceId, newProfileName).ConfigureAwait(true);
                // ProfileType is copied from the active profile, so ActiveProfile must be set
                // here; otherwise the exception is caught and logged below.
                var newProfile = new DeviceProfileUiModel(newProfileId.ProfileId, newProfileName, ActiveProfile.ProfileType, 59798);
                newProfile.ProfileFunctionsControlModel.DeleteCommand = new DelegateCommand<Guid?>(async (Guid? profileId) => await DeleteProfile(profileId));
                newProfile.ProfileFunctionsControlModel.RenameCommand = new DelegateCommand<DeviceProfileUiModel>(RenameProfile);
                newProfile.ProfileFunctionsControlModel.ResetRenameModeCommand = new DelegateCommand(ResetFunctionsOnDropDownClose);

                // A new list is built instead of mutating the old one, because SetProperty only
                // raises PropertyChanged when the reference changes.
                var profilesCopy = new List<DeviceProfileUiModel>(DeviceProfiles);
                
                profilesCopy.Add(newProfile);
                DeviceProfiles = profilesCopy;
                // Selecting the new profile goes through the setter, so the owner's
                // OnActiveProfileChanged runs with it.
                ActiveProfile = newProfile;
                // Re-evaluates CanAddProfile so the add button disables once the fifth profile
                // exists.
                AddProfileCommand.RaiseCanExecuteChanged();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while trying to add profile");
            }
        }

        /// <summary>
        /// Delete the Profile from the Profile control
        /// </summary>
        public async Task DeleteProfile(Guid? guid)
        {

            // With one profile or none the call does nothing, so the last profile cannot be
            // deleted.
            if (DeviceProfiles.Count() > 1)
            {
                try
                {
                    if(guid != null)
                    {
                    await _profileRequestHandler.DeleteProfile(_deviceId, (Guid)guid);
                    // The filtered sequence is a new reference, so bindings are notified. The
                    // handler call above completes first, so a delete that throws keeps the
                    // profile in the list.
                    DeviceProfiles = DeviceProfiles.Where(p => p.ProfileId != guid);
                    AddProfileCommand.RaiseCanExecuteChanged();
                    }
                    DeleteCommand?.RaiseCanExecuteChanged();
                    // The owner's command runs after the local list is updated and receives the
                    // same id.
                    DeleteCommand?.Execute(guid);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error while trying to delete profile");
                }
            }
        }

        /// <summary>
        /// Rename the Profile from the Profile control
        /// </summary>
        public void RenameProfile(DeviceProfileUiModel profile)
        {
            // Only forwards the call. ProfileFunctionsControlModel.OnConfirmed has already written
            // the new name onto the profile.
            RenameCommand?.Execute(profile);
        }

        /// <summary>
        /// Reset the confirmation mode state of all profile functions.
        /// This should be called when a dropdown is being closed so left over state does not remain.
        /// </summary>
        public void ResetFunctionsOnDropDownClose()
        {
            foreach (var profile in DeviceProfiles)
            {
                // Reset also clears each profile's typed NewName.
                profile.ProfileFunctionsControlModel.Reset();
            }
        }
    }
}
