/*
 * Handles LightConfigurationContract messages on the pipe set up by IpcServerBase. For the device
 * PID in each contract, it looks up the firmware communication object and the metadata. It then
 * either applies the requested changes or replies with the device's current configuration. A Set
 * command applies every non-null change in a fixed order (color, effect, speed, illumination
 * intensity) and sends no reply. Get and any other command read the configuration and write back a
 * contract marked Response.
 */
using System;
using System.Resources;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.LightConfiguration.Abstractions;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.IPC;
using Altevex.SharedCore.IPC.Contracts;

using NamedPipeServerStream = System.IO.Pipes.NamedPipeServerStream;
using NamedPipeServerStreamConstructors = System.IO.Pipes.NamedPipeServerStreamConstructors;
using PipeAccessRights = System.IO.Pipes.PipeAccessRights;
using PipeAccessRule = System.IO.Pipes.PipeAccessRule;
using PipeDirection = System.IO.Pipes.PipeDirection;
using PipeOptions = System.IO.Pipes.PipeOptions;
using PipeSecurity = System.IO.Pipes.PipeSecurity;
using PipeTransmissionMode = System.IO.Pipes.PipeTransmissionMode;
using WellKnownSidType = System.Security.Principal.WellKnownSidType;

namespace Altevex.BackgroundProcess.IPC
{
    [Obsolete("Use DeviceController instead")]
    public class LightingConfigurationChangeIpcServer : IpcServerBase<LightConfigurationContract>
    {
        /// <summary>
        /// Kept here because the base class's logger is private.
        /// </summary>
        private readonly ILogger<LightingConfigurationChangeIpcServer> _logger;
        private readonly IDeviceConnectionHandler _deviceConnectionHandler;
        private readonly ILightingConfigurator _lightingConfigurator;

        public LightingConfigurationChangeIpcServer(IPipeStreamReaderWriter pipeStreamReaderWriter, ILogger<LightingConfigurationChangeIpcServer> logger, IDeviceConnectionHandler deviceConnectionHandler, ILightingConfigurator lightingConfigurator) : base(pipeStreamReaderWriter, logger)
        {
            _deviceConnectionHandler = deviceConnectionHandler;
            _logger = logger;
            _lightingConfigurator = lightingConfigurator;
        }

        public override async Task ProcessContract(LightConfigurationContract contract)
        {
            try
            {
                // Both lookups run before the command is examined, so Get needs them as well as
                // Set. An ArgumentException from either lookup goes to the outer handler, and no
                // reply is written.
                var fwComm = await _deviceConnectionHandler.GetFirmwareCommunicationForDevicePid(contract.DevicePid);
                var metadata = await _deviceConnectionHandler.GetMetadataForDevicePid(contract.DevicePid);
                switch (contract.Command)
                {
                    case CommandType.Set:
                        // Each change is optional and applied on its own; if one throws
                        // ArgumentException, the later ones in this list are not applied.
                        if (contract.ColorConfigurationChange != null)
                        {
                            await _lightingConfigurator.ChangeColorConfiguration(
                                fwComm, 
                                contract.ColorConfigurationChange, 
                                metadata.Resource);
                        }
                        if (contract.EffectConfigurationChange != null)
                        {
                            // Only the effect change receives the PID and the whole metadata
                            // object; the others get just metadata.Resource.
                            await _lightingConfigurator.ChangeEffectConfiguration(
                                fwComm,
                                contract.DevicePid,
                                contract.EffectConfigurationChange,
                                metadata);
                        }
                        if (contract.SpeedConfigurationChange != null)
                        {
                            await _lightingConfigurator.ChangeSpeedConfiguration(
                                fwComm,
                                contract.SpeedConfigurationChange,
                                metadata.Resource);
                        }
                        if (contract.IlluminationIntensityChange != null)
                        {
                            await _lightingConfigurator.ChangeIlluminationIntensity(
                                fwComm,
                                contract.IlluminationIntensityChange,
                                metadata.Resource);
                        }
                        break;
                    case CommandType.Get:
                    // Any command other than Set, including Response, is answered with the current
                    // configuration.
                    default:
                        try
                        {
                            var configuration =
                                await _lightingConfigurator.GetConfiguration(fwComm, metadata);
                            await Write(new LightConfigurationContract(contract.DevicePid, CommandType.Response, configuration));
                        }
                        catch (ArgumentException e)
                        {
                            // An ArgumentException while reading the configuration still gets an
                            // answer, carrying DeviceLightConfiguration.NotFound, so the client
                            // receives a Response either way.
                            _logger.LogError(e, "Error writing light config contract");
                            await Write(new LightConfigurationContract(contract.DevicePid, CommandType.Response, SharedCore.Entities.LightingConfiguration.DeviceLightConfiguration.NotFound));
                        }
                        
                        break;
                }
            }
            catch (ArgumentException e)
            {
                // Exceptions other than ArgumentException are not caught here; they reach
                // ReaderLoop, which logs and rethrows them.
                _logger.LogError(e, "An exception was thrown while processing the Contract");
            }
        }
    }
}
