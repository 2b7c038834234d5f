/*
 * Serves device-level HTTP endpoints: a liveness ping, switching firmware communication on or off
 * for a pid, and reading or changing a device's lighting configuration. Both lighting endpoints
 * follow one path. They resolve metadata for the pid through the connection handler, then use that
 * metadata to obtain the firmware communication object, then hand both to the lighting
 * configuration handler. Metadata must be fetched first because the firmware communication lookup
 * takes it as an argument.
 */
namespace Altevex.BackgroundProcess.Controllers
{
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Logging;
    using Altevex.BackgroundProcess.Abstractions;
    using Altevex.BackgroundProcess.LightConfiguration.Abstractions;
    using Altevex.SharedCore.Entities.LightingConfiguration;
    using Altevex.SharedCore.IPC.DTO.Commands;
    using Altevex.SharedCore.IPC.Contracts;
    using System;
    using System.Threading.Tasks;
    using Altevex.SharedCore.Abstractions;
    using Altevex.SharedCore.Entities;
    using Altevex.BackgroundProcess.Metadata;

    [ApiController]
    [Route("api/[controller]")]
    [Produces("application/json")]
    public class DeviceController : ControllerBase
	{
		private readonly ILightingConfigurationChangeHandler _lightingConfigurator;
		private readonly IDeviceConnectionHandler _deviceConnectionHandler;
		private readonly ILogger<DeviceController> _logger;

		public DeviceController(ILightingConfigurationChangeHandler lightingConfigurator, IDeviceConnectionHandler deviceConnectionHandler, ILogger<DeviceController> logger)
		{
			this._lightingConfigurator = lightingConfigurator;
			_deviceConnectionHandler = deviceConnectionHandler;
			_logger = logger;
		}

		[HttpGet]
		public IActionResult Ping()
		{
			return Ok("Yep");
		}

        [HttpPost("activate")]
		public async Task<ActionResult> SetFirmwareCommunicationActiveState([FromBody] FirmwareCommunicationEnabledStateChangeDto enableChange)
		{
            try
            {
				// Exceptions are logged and swallowed, so this endpoint returns 200 even when the
				// state change failed. If the body is null, the Pid read here throws and is
				// caught; the null-conditional in the log message then keeps logging from throwing
				// a second time.
				await _deviceConnectionHandler.ChangeCommunicationActiveState(enableChange.Pid, enableChange.IsEnabled);
			}catch(Exception ex)
            {
				_logger.LogError(ex, $"Exception thrown while changing active state for {enableChange?.Pid}");
            }

			return Ok();
		}

		[HttpGet("{pid}/lightconfig")]
		public async Task<ActionResult<DeviceLightConfiguration>> GetLightConfiguration(string pid)
		{
            try
            {
				// An ArgumentException from any of these three awaits becomes 404. Any other
				// exception becomes 500, with the exception message as the body.
				var metadata = await _deviceConnectionHandler.GetMetadataForDevicePid(pid);
				var fwComm = await _deviceConnectionHandler.GetFirmwareCommunicationForDevicePid(pid, metadata);

				var lightConfiguration = await _lightingConfigurator.GetConfiguration(fwComm, metadata);

				return Ok(lightConfiguration);
			}
            catch(ArgumentException ex)
            {
				_logger.LogError(ex, "Unable to retrieve lightconfiguration");
				return NotFound();
            }catch(Exception ex)
            {
				_logger.LogError(ex, "Unable to retrieve lightconfiguration");
				return StatusCode(500, ex.Message);
            }
		}

		[HttpPost("{pid}/lightconfig")]
		public async Task<ActionResult> SetLightConfiguration(string pid, [FromBody] LightConfigurationContract contract)
		{

			IFirmwareCommunication fwComm;
			GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata;

			// Dependency lookup is kept apart from the changes. A failure to resolve the device
			// gives a bare 500, which differs from the Problem response used when applying a
			// change fails.
			try
            {
				metadata = await _deviceConnectionHandler.GetMetadataForDevicePid(pid);
				fwComm = await _deviceConnectionHandler.GetFirmwareCommunicationForDevicePid(pid, metadata);
			}
			catch(Exception ex)
            {
				_logger.LogError(ex, $"Unable to fetch dependencies for device {pid}");
				return StatusCode(500);
            }


			try
			{
				_logger.LogInformation($"Setting lightConfig for {pid}");

				// Each of the four changes is optional and applied in a fixed order: color,
				// effect, speed, intensity. A failure stops the remaining ones, so changes already
				// made stay applied and later ones are skipped.
				if (contract.ColorConfigurationChange is not null)
				{
					await this._lightingConfigurator.ChangeColorConfiguration(fwComm, contract.ColorConfigurationChange, metadata.Resource);
				}

				if (contract.EffectConfigurationChange is not null)
				{
					// The effect change differs from the others in two ways: it takes the pid from
					// the request body rather than the route, and it takes the whole metadata
					// container instead of its Resource.
					await this._lightingConfigurator.ChangeEffectConfiguration(fwComm, contract.DevicePid, contract.EffectConfigurationChange, metadata);
				}

				if (contract.SpeedConfigurationChange is not null)
				{
					await this._lightingConfigurator.ChangeSpeedConfiguration(fwComm, contract.SpeedConfigurationChange, metadata.Resource);
				}

				if (contract.IlluminationIntensityChange is not null)
				{
					await this._lightingConfigurator.ChangeIlluminationIntensity(fwComm, contract.IlluminationIntensityChange, metadata.Resource);
				}
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, $"Error changing configuration for device with pid {pid}");
				return Problem(ex.Message, statusCode: 500);
			}

			return Ok();
		}
	}
}
