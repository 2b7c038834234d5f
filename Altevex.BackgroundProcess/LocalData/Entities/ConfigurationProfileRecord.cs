/*
 * Profile row: the PID, profile id and current-profile flag are columns, and the whole profile is
 * stored as a JSON string. Each edit deserializes that payload, changes it and serializes it again
 * with the shared camelCase settings. The changed string is saved only when the context that owns
 * the row saves.
 */
using Altevex.BackgroundProcess.DeviceProfiles.Models;
using Newtonsoft.Json;
using System;

namespace Altevex.BackgroundProcess.LocalData.Entities
{
    public class ConfigurationProfileRecord
    {
        public Guid Id { get; set; }

        public string DevicePid { get; set; }

        public Guid ProfileId { get; set; }

        public bool IsCurrentProfile { get; set; }

        public string DeviceProfile { get; set; }

        public DeviceProfiles.Models.DeviceProfile GetDeviceProfileFromPayload()
        {
            return JsonConvert.DeserializeObject<Altevex.BackgroundProcess.DeviceProfiles.Models.DeviceProfile>(DeviceProfile);
        }

        /// <summary>
        /// Only these four sections are copied from the argument. ProfileMetadata, including the
        /// name, stays as stored.
        /// </summary>
        internal void UpdateProfileConfiguration(DeviceProfiles.Models.DeviceProfile profile)
        {
            var existingProfile = GetDeviceProfileFromPayload();
            existingProfile.AssignmentConfiguration = profile.AssignmentConfiguration;
            existingProfile.Equalizer = profile.Equalizer;
            existingProfile.HeadsetSettings = profile.HeadsetSettings;
            existingProfile.LightConfiguration = profile.LightConfiguration; 

            OverwriteProfilePayload(existingProfile);
        }

        internal void SetProfileName(string profileName)
        {
            var existingProfile = GetDeviceProfileFromPayload();
            existingProfile.ProfileMetadata.ProfileName = profileName;

            OverwriteProfilePayload(existingProfile);
        }

        internal void OverwriteProfilePayload(DeviceProfiles.Models.DeviceProfile profile)
        {
            // Uses the shared camelCase and string-enum settings. The read in
            // GetDeviceProfileFromPayload uses Newtonsoft defaults.
            DeviceProfile = JsonConvert.SerializeObject(profile, Serialization.SerializationSettings.Default);
        }
    }
}
