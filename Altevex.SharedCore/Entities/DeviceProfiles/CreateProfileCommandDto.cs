/*
 * Carries the name for a new profile together with the configuration update it starts with; both
 * values can be reassigned after construction.
 */
namespace Altevex.SharedCore.Entities.DeviceProfiles
{
    public class CreateProfileCommandDto
    {
        public CreateProfileCommandDto(string newProfileName, DeviceProfileConfigurationUpdateDto configurationUpdate)
        {
            NewProfileName = newProfileName;
            ConfigurationUpdate = configurationUpdate;
        }

        public string NewProfileName { get; set; }
        public DeviceProfileConfigurationUpdateDto ConfigurationUpdate { get; set; }
    }
}
