/*
 * Answers firmware-version and device-state queries for a device PID under api/device/{pid} by
 * delegating to IHardwareDeviceStateProvider, which is its only dependency.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Altevex.BackgroundProcess.DeviceConfig;
using Altevex.BackgroundProcess.DeviceProfiles.Abstractions;
using Altevex.SharedCore.Entities.DeviceState;

namespace Altevex.BackgroundProcess.Controllers
{
    [ApiController]
    [Route("api/device/{pid}")]
    [Produces("application/json")]
    public class DeviceStateController : ControllerBase
    {
        private readonly IHardwareDeviceStateProvider _deviceStateProvider;
        
        public DeviceStateController(IHardwareDeviceStateProvider deviceStateProvider)
        {
            _deviceStateProvider = deviceStateProvider;
        }
        
        [HttpGet("firmwareversion")]
        [ProducesResponseType(typeof(FirmwareVersion), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetFirmwareVersion(string pid)
        {
            try
            {
                // The provider's raw version value is wrapped in FirmwareVersion before it is
                // serialized.
                var version = await _deviceStateProvider.GetFirmwareVersion(pid);
                return Ok(new FirmwareVersion(version));
            }
            catch (ArgumentException e)
            {
                // Only ArgumentException is mapped to a 500 problem response here, and any other
                // exception type propagates to the pipeline.
                return Problem(e.Message, statusCode: StatusCodes.Status500InternalServerError);
            }
        }

        [HttpGet("state")]
        [ProducesResponseType(typeof(HardwareDeviceState), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetDeviceState(string pid)
        {
            // There is no exception handling here, so provider failures go straight to the ASP.NET
            // Core pipeline.
            var deviceState = await _deviceStateProvider.GetDeviceState(pid);
            return Ok(deviceState);
        }
    }
}
