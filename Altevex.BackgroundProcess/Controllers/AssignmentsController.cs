/*
 * Exposes per-device key assignments under a route that carries the device pid, and passes reads
 * and writes straight to the key assignment configurator. The pid arrives as a route string and is
 * forwarded unchanged, with no checks made here.
 */
using Microsoft.AspNetCore.Mvc;
using Altevex.BackgroundProcess.KeyAssignment.Abstractions;
using Altevex.SharedCore.Entities.KeyAssignment;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.Controllers
{
    [ApiController]
    [Route("api/device/{pid}/[controller]")]
    [Produces("application/json")]
    public class AssignmentsController : ControllerBase
    {
        private readonly IKeyAssignmentConfigurator _keyAssignmentConfigurator;
        public AssignmentsController(IKeyAssignmentConfigurator keyAssignmentConfigurator)
        {
            _keyAssignmentConfigurator = keyAssignmentConfigurator;
        }

        [HttpGet]
        public async Task<ActionResult<IEnumerable<FunctionAssignment>>> Get(string pid)
        {
            var keyAssignment = await _keyAssignmentConfigurator.GetKeyAssignments(pid);

            return Ok(keyAssignment);
        }

        [HttpPost]
        public async Task<IActionResult> Post(string pid, [FromBody]FunctionAssignment keyAssignment)
        {

            // Nothing here catches exceptions, so any failure from the configurator propagates out
            // of the action. Success always yields an empty 200 with no body.
            await _keyAssignmentConfigurator.SetAssignment(pid, keyAssignment);

            return Ok();
        }
    }
}
