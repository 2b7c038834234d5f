/*
 * Serves the HTTP API for one device's profiles, keyed by the pid route value. Reads go straight
 * to IUserProfileRequestRepository, while slot queries and profile switches go through
 * IProfileSwitchService. Edits (EQ band, EQ on/off, full configuration save, rename) are not
 * applied here. Each one is wrapped in a DeviceProfileChange holding a lambda that mutates a
 * profile, and that change is written to the command channel. So a 200 reply only means WriteAsync
 * completed, and applying the lambda is left to whatever reads the channel. Most actions log
 * exceptions and map them to 500, but GetActiveProfile and GetActiveHardwareProfile's neighbours
 * differ in the body they return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.DeviceProfiles.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Models;
using Altevex.BackgroundProcess.KeyAssignment;
using Altevex.SharedCore;
using Altevex.SharedCore.Entities.DeviceProfiles;
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Altevex.SharedCore.Entities.DeviceProfiles.Commands;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.SharedCore.IPC.DTO.Commands;
using Altevex.SharedCore.IPC.DTO.Results;
using Altevex.SharedCore.Messaging.Channels;

namespace Altevex.BackgroundProcess.Controllers
{
    [ApiController]
    [Route("api/device/{pid}/profile")]
    [Produces("application/json")]
    public class DeviceProfileController : ControllerBase
    {
        private readonly IUserProfileRequestRepository _profileRepository;
        /// <summary>
        /// Every edit endpoint in this controller sends its change through this writer instead of
        /// touching the stored profile directly.
        /// </summary>
        private readonly ICommandChannelWriter<DeviceProfileChange> _channel;
        private readonly ILogger<DeviceProfileController> _logger;
        private readonly IProfileSwitchService _profileSwitchService;

        public DeviceProfileController(IUserProfileRequestRepository profileRepository,
            ICommandChannelWriter<DeviceProfileChange> channel, ILogger<DeviceProfileController> logger, 
            IProfileSwitchService profileSwitchService)
        {
            _profileRepository = profileRepository;
            _channel = channel;
            _logger = logger;
            _profileSwitchService = profileSwitchService;
        }

        [HttpGet("active")]
        [ProducesResponseType(typeof(DeviceProfileDto), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetActiveProfile(string pid)
        {
            // Unlike most actions here, this one has no try/catch, so repository or conversion
            // failures propagate to the ASP.NET Core pipeline.
            var profile = await _profileRepository.GetActiveDeviceProfile(pid);
            var dto = ProfileToDto(profile);
            return Ok(dto);
        }

        [HttpGet("hardwareactive")]
        public async Task<IActionResult> GetActiveHardwareProfile(string pid)
        {
            try
            {
                // The service's hardware profile index is returned as-is in the 200 body.
                var profileIdx = await _profileSwitchService.GetActiveHardwareProfile(pid);
                return Ok(profileIdx);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Unable to get profile count");
                return StatusCode(StatusCodes.Status500InternalServerError, e.Message);
            }
        }

        [HttpGet("slotcount")]
        public async Task<IActionResult> GetProfileCount(string pid)
        {
            try
            {
                var slotCount = await _profileSwitchService.GetProfileCount(pid);
                return Ok(slotCount);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Unable to get profile count");
                return StatusCode(StatusCodes.Status500InternalServerError, e.Message);
            }
        }

        [HttpPost("active")]
        public async Task<IActionResult> SwitchActiveProfile(string pid,
            [FromBody] ChangeActiveProfileCommandDto command)
        {
            try
            {
                // Only SelectedProfileId is read from the body; any failure in the switch becomes
                // a 500 whose body is the exception message as plain content.
                await _profileSwitchService.SwitchProfile(pid, command.SelectedProfileId);
                return Ok();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error changing active profile for PID {pid}", pid);
                return StatusCode(StatusCodes.Status500InternalServerError, e.Message);
            }
        }

        [HttpPost("hardwareslot")]
        public async Task<IActionResult> SwitchActiveHardwareProfile(string pid,
            [FromBody] ChangeHardwareProfileCommand command)
        {
            try
            {
                await _profileSwitchService.SwitchToHardwareProfile(pid, command.SelectedProfileSlot);
                return Ok();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error changing hardware profile for PID {pid}", pid);
                // Problem() produces a problem-details JSON body, whereas the StatusCode(500,
                // e.Message) calls elsewhere return the bare message.
                return Problem(e.Message, statusCode: StatusCodes.Status500InternalServerError);
            }
        }

        [HttpPost("active/eq/bands/{bandIdx}")]
        public async Task<IActionResult> UpdateActiveProfileEqSettings(string pid, int bandIdx, 
            [FromBody] EqualizerBandChangeDto change)
        {
            // The route index and the body index must agree, and the lambda uses the body's
            // BandIndex. For example, POST .../bands/3 with BandIndex 2 gets a 400 before anything
            // is queued.
            if (bandIdx != change.BandIndex)
            {
                return BadRequest();
            }
            
            try
            {
                // The lambda captures the DTO and runs later, when the change is applied. It
                // replaces the whole band object at that index with a new one built from the index
                // and value.
                var updateEvent = new DeviceProfileChange(pid,
                    profile => { profile.Equalizer.Bands[change.BandIndex] = new EqualizerBand(change.BandIndex, change.Value); });

                await _channel.WriteAsync(updateEvent);
                return Ok();
            }
            catch (Exception e)
            {
                return  Problem(statusCode: 500, detail: e.Message);
            }
        }

        [HttpPost("active/eq/state")]
        public async Task<IActionResult> ChangeEqualizerStateInActiveProfile(string pid,
            [FromBody] EqualizerStateChangeDto change)
        {
            try
            {
                // This uses the constructor without a profile ID, like the other active/... edits,
                // whereas RenameProfile names the profile explicitly.
                var updateEvent = new DeviceProfileChange(pid,
                    profile => { profile.Equalizer.IsActive = change.EqualizerIsActive; });
                
                await _channel.WriteAsync(updateEvent);
                
                return Ok();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Error updating EQ profile for device {pid}");
                return Problem(statusCode: 500, detail: e.Message);
            }
        }

        //Responsible for handling full profile 'save' events
        [HttpPost("active/configurationupdate")]
        public async Task<IActionResult> UpdateProfileConfiguration(string pid, DeviceProfileConfigurationUpdateDto payload)
        {
            // IsValidUpdate gates the request, and a failing payload gets a 400 before any change
            // is queued.
            if (!payload.IsValidUpdate())
            {
                _logger.LogWarning("Invalid profile update received for device " + pid);
                return Problem("Configuration update must not be empty",  statusCode: StatusCodes.Status400BadRequest);
            }
            
            try
            {
                await UpdateActiveProfile(pid, payload);
                return Ok();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error updating active profile");
                // This catch returns a fixed message instead of the exception text.
                return Problem("Error updating profile", statusCode: StatusCodes.Status500InternalServerError);
            }
        }
        

        [HttpGet("")]
        [ProducesResponseType(typeof(AvailableDeviceProfiles), StatusCodes.Status200OK)]
        public async Task<ActionResult<AvailableDeviceProfiles>> GetDeviceProfiles(string pid)
        {
            try
            {
                // ActionResult<T> wraps the returned AvailableDeviceProfiles as a 200 response.
                return await _profileRepository.GetDeviceProfiles(pid);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Error retrieving the available device profiles for PID {pid}");
                return StatusCode(StatusCodes.Status500InternalServerError, e.Message);
            }
        }

        [HttpPost("new")]
        public async Task<ActionResult<DeviceProfileReference>> CreateNewProfile(string pid, 
            CreateProfileCommandDto createProfileCommand)
        {
            try
            {
                // The repository returns the new profile's ID. The reply is then built locally
                // from that ID and the requested name, not re-read from storage.
                var newId = await _profileRepository.UpdateProfileAndCreateNew(pid, createProfileCommand);
                var profileReference = new DeviceProfileReference(newId, createProfileCommand.NewProfileName, true);
                return Ok(profileReference);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Unable to create a new profile for device {pid}");
                return StatusCode(StatusCodes.Status500InternalServerError, e.Message);
            }
        }

        [HttpPost("rename")]
        public async Task<IActionResult> RenameProfile(string pid, RenameProfileCommandDto renameProfileCommand)
        {
            try
            {
                // The three-argument constructor carries ProfileId, so the rename targets that
                // profile. Only ProfileMetadata.ProfileName is changed.
                var updateEvent =
                    new DeviceProfileChange(pid, renameProfileCommand.ProfileId,
                        profile => { profile.ProfileMetadata.ProfileName = renameProfileCommand.NewProfileName; });
                
                await _channel.WriteAsync(updateEvent);
                
                return Ok();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Unable to create a new profile for device {pid}");
                // This failure path returns a bare 500 with no message body.
                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }
        
        [ProducesResponseType(typeof(AvailableDeviceProfiles), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status409Conflict)]
        [HttpDelete("{profileId}")]
        public async Task<ActionResult> DeleteProfile(string pid, Guid profileId)
        {
            try
            {
                // Only profileId reaches the repository, and pid is used just for logging. A false
                // result becomes a 409 problem response, and an exception becomes a 500.
                var isDeleted = await _profileRepository.TryDeleteInactiveDeviceProfile(profileId);

                if (isDeleted)
                {
                    return Ok();
                }
                
                return Problem(statusCode: StatusCodes.Status409Conflict, detail: "Profile is active and cannot be deleted");
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Unable to delete profile { profileId } for device {pid}" );
                return StatusCode(StatusCodes.Status500InternalServerError, e.Message);
            }
        }
        
        /// <summary>
        /// Metadata goes through the DTO constructor and the other sections are assigned across.
        /// KeyAssignments is a deferred LINQ projection of the FunctionAssignments values,
        /// evaluated when the DTO is enumerated or serialized. It falls back to an empty list if
        /// either AssignmentConfiguration or FunctionAssignments is null, so the DTO never carries
        /// a null assignment list.
        /// </summary>
        private static DeviceProfileDto ProfileToDto(DeviceProfile profile) =>
            new DeviceProfileDto(profile.ProfileMetadata)
            {
                Equalizer = profile.Equalizer,
                HeadsetSettings = profile.HeadsetSettings,
                LightConfiguration = profile.LightConfiguration,
                KeyAssignments = profile.AssignmentConfiguration?.FunctionAssignments?.Select(x => x.Value) ?? new List<FunctionAssignment>()
            };

        private async Task UpdateActiveProfile(string pid, DeviceProfileConfigurationUpdateDto payload)
        {
            // The lambda overwrites all four sections with whatever the payload holds. It turns
            // the flat assignment list into an AssignmentProfileConfiguration, the shape
            // ProfileToDto reads from.
            var updateEvent = new DeviceProfileChange(pid, 
                p =>
                {
                    p.Equalizer = payload.Equalizer;
                    p.HeadsetSettings = payload.HeadsetSettings;
                    p.LightConfiguration = payload.LightConfiguration;
                    p.AssignmentConfiguration =
                        AssignmentProfileConfiguration.FromFunctionAssignments(payload.Assignments);
                });

            await _channel.WriteAsync(updateEvent);
        }
    }
}
