/*
 * Exposes POST api/HeadsetConfiguration/{pid}/3daudiopreset, with the [controller] token resolving
 * to the class name minus "Controller".
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.DeviceProfiles.Models;
using Altevex.BackgroundProcess.KeyAssignment.Macros;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Messaging.Channels;

namespace Altevex.BackgroundProcess.Controllers
{
    [ApiController]
    [Route("api/[controller]/{pid}")]
    [Produces("application/json")]
    public class HeadsetConfigurationController : ControllerBase
    {
        private readonly ICommandChannelWriter<DeviceProfileChange> _channel;

        public HeadsetConfigurationController(ICommandChannelWriter<DeviceProfileChange> channel)
        {
            _channel = channel;
        }
        
        [HttpPost("3daudiopreset")]
        public async Task<ActionResult<object>> Change3DAudioPreset(string devicePid, Waves3DAudioPreset change)
        {
            // Every request is answered with status 501 Not Implemented, regardless of the preset
            // sent.
            return new StatusCodeResult(StatusCodes.Status501NotImplemented);
        }
    }
}
