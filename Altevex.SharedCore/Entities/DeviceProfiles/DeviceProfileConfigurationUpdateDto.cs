/*
 * Carries a partial profile update in which each part is optional: key assignments, headset
 * settings, equalizer and lighting.
 */
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.SharedCore.Entities.LightingConfiguration;
using System.Collections.Generic;
using System.Linq;

namespace Altevex.SharedCore.Entities.DeviceProfiles
{
    public class DeviceProfileConfigurationUpdateDto
    {
        /// <summary>
        /// Defaults to an empty list, so IsValidUpdate can count it when no assignments are given.
        /// </summary>
        public IEnumerable<FunctionAssignment> Assignments { get; set; } = new List<FunctionAssignment>();
        public GeneralHeadsetConfiguration? HeadsetSettings { get; set; }
        public EqualizerConfiguration? Equalizer { get; set; }
        public DeviceLightConfiguration? LightConfiguration { get; set; }

        public bool IsValidUpdate()
        {
            // Returns true when at least one part is present. Count() walks the whole assignment
            // sequence.
            return LightConfiguration != null 
                || Assignments.Count() > 0
                || Equalizer != null
                || HeadsetSettings != null;
        }
    }
}
