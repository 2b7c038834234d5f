/*
 * Exposes macro storage over HTTP under api/Macro, with each action forwarding directly to
 * IMacroRepository. Every action follows the same shape. It awaits one repository call and returns
 * the result in a 200. If that call throws, the action logs the exception and returns a 500 whose
 * body is the exception message. The controller holds no state of its own beyond the repository
 * and logger.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.KeyAssignment.Macros;
using Altevex.SharedCore.IPC.DTO.Results;

namespace Altevex.BackgroundProcess.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    [Produces("application/json")]
    public class MacroController : ControllerBase
    {
        private readonly ILogger<MacroController> _logger;
        private readonly IMacroRepository _macroRepository;
        
        public MacroController(IMacroRepository macroRepository, ILogger<MacroController> logger)
        {
            _logger = logger;
            _macroRepository = macroRepository;
        }

        [HttpGet]
        public async Task<ActionResult<System.Collections.Generic.List<MacroDto>>> GetAllMacros()
        {
            try
            {
                // The repository's list is returned unchanged, with no filtering or paging.
                var result = await _macroRepository.GetAllMacros();
                return Ok(result);
            }
            catch (System.Exception e)
            {
                _logger.LogError(e, "Unable to retrieve all macro list");
                return StatusCode(StatusCodes.Status500InternalServerError, e.Message);
            }
        }

        /// <summary>
        /// The guid route constraint means a non-GUID segment never reaches this action, and
        /// routing answers instead.
        /// </summary>
        [HttpGet("{id:guid}")]
        public async Task<ActionResult<MacroDto>> GetMacroById(Guid id)
        {
            try
            {
                var result = await _macroRepository.GetMacroById(id);
                // If the repository yields null, ASP.NET Core's default formatters turn Ok(null)
                // into a 204 No Content response.
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Unable to retrieve macro by id");
                return StatusCode(StatusCodes.Status500InternalServerError, e.Message);
            }
        }

        [HttpPost]
        public async Task<ActionResult<Guid>> StoreMacro([FromBody] MacroDto macro)
        {
            try
            {
                // The reply carries the ID the repository reports for the stored macro, not one
                // read from the request.
                var storedMacroId = await _macroRepository.StoreMacro(macro);
                return Ok(storedMacroId);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Unable to store the macro");
                return StatusCode(StatusCodes.Status500InternalServerError, e.Message);
            }
        }

        [HttpPost("update")]
        public async Task<ActionResult<Guid>> UpdateMacro([FromBody] MacroDto macro)
        {
            try
            {
                // The result is returned as the repository gives it.
                var storedMacroId = await _macroRepository.UpdateMacro(macro);
                return Ok(storedMacroId);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Unable to Update the macro");
                return StatusCode(StatusCodes.Status500InternalServerError, e.Message);
            }
        }

        [HttpPost("remove")]
        public async Task<ActionResult<bool>> RemoveMacro([FromBody] Guid id)
        {
            try
            {
                var removedMacro = await _macroRepository.RemoveMacro(id);
                // The repository's boolean is passed through as the 200 body.
                return Ok(removedMacro);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Unable to remove the macro");
                return StatusCode(StatusCodes.Status500InternalServerError, e.Message);
            }
        }
    }
}
