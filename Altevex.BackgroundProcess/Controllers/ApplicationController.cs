/*
 * Receives client lifetime notices over HTTP. When a client reports shutdown, the device
 * connection handler's communication active state is reset; every other lifetime value is accepted
 * and nothing else happens.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.SharedCore.IPC.DTO.Commands;

namespace Altevex.BackgroundProcess.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class ApplicationController : ControllerBase
    {
        private readonly ILogger<ApplicationController> _logger;
        private readonly IDeviceConnectionHandler _deviceConnectionHandler;
        public ApplicationController(ILogger<ApplicationController> logger, IDeviceConnectionHandler deviceConnectionHandler)
        {
            _logger = logger;
            _deviceConnectionHandler = deviceConnectionHandler;
        }

        [HttpPost("lifetime")]
        public IActionResult SetApplicationLifetime([FromBody] ClientLifetimeDto lifetimeDto)
        {
            // Only Shutdown triggers work. The response is an empty 200 either way, so the caller
            // cannot tell whether a reset happened.
            if(lifetimeDto.Lifetime == ClientLifetime.Shutdown)
            {
                _deviceConnectionHandler.ResetCommunicationActiveState();
            }

            return Ok();
        }
    }
}
