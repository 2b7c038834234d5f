using System;
using Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.Profile;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Models
{
    /// <summary>
    /// One profile in a device's profile list, with its rename/delete controls. Two models are
    /// equal when they stand for the same profile: same type, id and slot.
    /// </summary>
    public class DeviceProfileUiModel : BindableBase
    {
        private string _profileName;

        /// <param name="icon">Code point of the profile's icon in the icon font.</param>
        /// <param name="profileSlot">The slot of a hardware profile; null for software profiles.</param>
        public DeviceProfileUiModel(Guid profileId, string profileName, DeviceProfileType profileType, int icon, int? profileSlot = null)
        {
            ProfileId = profileId;
            _profileName = profileName;
            ProfileType = profileType;
            Icon = icon;
            ProfileSlot = profileSlot;
            ProfileFunctionsControlModel = new ProfileFunctionsControlModel(this);
        }

        public Guid ProfileId { get; }

        public string ProfileName
        {
            get => _profileName;
            set => SetProperty(ref _profileName, value);
        }

        public DeviceProfileType ProfileType { get; }

        public int Icon { get; }

        public int? ProfileSlot { get; }

        public ProfileFunctionsControlModel ProfileFunctionsControlModel { get; }

        public override bool Equals(object obj)
        {
            return obj is DeviceProfileUiModel other
                   && other.ProfileType == ProfileType
                   && other.ProfileId == ProfileId
                   && other.ProfileSlot == ProfileSlot;
        }

        public override int GetHashCode() => HashCode.Combine(ProfileType, ProfileId, ProfileSlot);
    }
}
