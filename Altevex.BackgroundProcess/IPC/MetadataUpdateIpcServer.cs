/*
 * Standalone named-pipe server for MetadataUpdateContract, with its own copy of the pipe handling.
 * StartReader creates the pipe and starts a reader that waits for one client and greets it with
 * the plain text Connected. It then parses each message until the client disconnects and rebuilds
 * the pipe. Each contract names a device PID and a metadata version, and the server looks the PID
 * up among the known device resources. When the known resource's version is greater than the
 * contract's NewMetadataVersion, it asks the device connection handler to update that device's
 * metadata. Nothing is written back per message.
 */
using System;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.Metadata;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.IPC;
using Altevex.SharedCore.IPC.Contracts;
using Newtonsoft.Json;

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
    public class MetadataUpdateIpcServer : IIPcHandler<MetadataUpdateContract>
    {
        /// <summary>
        /// Milliseconds the reader sleeps between loop iterations.
        /// </summary>
        private const int ThreadSleep = 10;
        
        private Thread _pipeReaderThread;
        private readonly IEffectHandler _effectHandler;
        private readonly IDeviceConnectionHandler _deviceConnectionHandler;
        private readonly IDeviceResourceReader<BackgroundServiceMetadataDto> _deviceResourceAccessor;
        private IPipeStreamReaderWriter _streamReaderWriter;
        /// <summary>
        /// Set on connect and cleared when the session ends, so the pipe is rebuilt once per
        /// session.
        /// </summary>
        private bool _connectionWasEstablished;
        private CancellationToken _readerCancellationToken;
        /// <summary>
        /// Replaced by RestartServer and shared by the reader and Write.
        /// </summary>
        private NamedPipeServerStream _pipeServer;
        private ILogger<MetadataUpdateIpcServer> _logger;


        public MetadataUpdateIpcServer(IPipeStreamReaderWriter pipeStreamReaderWriter, IEffectHandler effectHandler, IDeviceConnectionHandler deviceConnectionHandler, IDeviceResourceReader<BackgroundServiceMetadataDto> deviceResourceAccessor, ILogger<MetadataUpdateIpcServer> logger)
        {
            _streamReaderWriter = pipeStreamReaderWriter;
            _effectHandler = effectHandler;
            _deviceConnectionHandler = deviceConnectionHandler;
            _logger = logger;
            _deviceResourceAccessor = deviceResourceAccessor;
        }

        public Task StartReader(CancellationToken token)
        {
            _pipeServer = CreatePipe();
            _readerCancellationToken = token;
            // The lambda is async, so the thread ends at the first await and the loop continues on
            // thread-pool continuations. StartReader returns before any client connects.
            _pipeReaderThread = new Thread(async () => await ReaderLoop(_readerCancellationToken));
            _pipeReaderThread.Start();
            return Task.CompletedTask;
        }
        
        private async Task ReaderLoop(CancellationToken readerCancellationToken)
        {
            // The token is checked only between iterations, after a session ends or a wait is
            // cancelled.
            while (readerCancellationToken.IsCancellationRequested == false)
            {

                try
                {
                    // Exceptions other than InvalidOperationException and
                    // OperationCanceledException, for example from the resource reader during
                    // parsing, leave the loop.
                    await _pipeServer.WaitForConnectionAsync(readerCancellationToken);
                    _connectionWasEstablished = true;
                    // Clients receive this plain-text greeting before any other data.
                    await Write("Connected");
                
                    while (_pipeServer.IsConnected)
                    {
                        // Reads ignore the token, so a stop request waits for the client to
                        // disconnect.
                        var msg = await _streamReaderWriter.ReadFromStream(_pipeServer, CancellationToken.None);
                        _logger.LogDebug($"read message: {msg}");
                        // Each message is handled fully, including the resource read and any
                        // metadata update, before the next read.
                        await ParseMessage(msg);
                    }
                
                    if (_connectionWasEstablished)
                    {
                        _connectionWasEstablished = false;
                        RestartServer();
                    }
                }
                catch (InvalidOperationException e)
                {
                    // The pipe is rebuilt and the loop continues.
                    RestartServer();
                }
                catch (OperationCanceledException)
                {
                }
                
                // A cancelled wait is swallowed above; after this sleep the loop condition sees
                // the cancelled token and falls through to CloseServer.
                Thread.Sleep(ThreadSleep);
            }
            
            CloseServer();
        }

        /// <summary>
        /// The reader stops only when the token given to StartReader is cancelled.
        /// </summary>
        public void StopReader()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Sends the raw text without JSON encoding.
        /// </summary>
        public Task Write(string message)
        {
            _streamReaderWriter.WriteToStream(_pipeServer, message);
            return Task.CompletedTask;
        }

        public Task Write(MetadataUpdateContract obj)
        {
            throw new System.NotSupportedException();
        }

        public void Dispose()
        {
            throw new System.NotSupportedException();
        }

        
        /// <summary>
        /// Malformed JSON is logged and dropped and a null contract is ignored, so neither stops
        /// the reader.
        /// </summary>
        private async Task ParseMessage(string msg)
        {
            MetadataUpdateContract contract;
            try
            {
                contract = JsonConvert.DeserializeObject<MetadataUpdateContract>(msg);
            }
            catch (JsonException e)
            {
                _logger.LogError(e, "Failed to parse message " + Environment.NewLine + $"'{msg}'");
                return;
            }
            if (contract == null)
            {
                return;
            }

            

            // The known device resources are read again for every message.
            var deviceResources = await _deviceResourceAccessor.ReadKnownDeviceResources();
            // If several resources share the PID, the first one is used; an unknown PID yields
            // null and nothing is updated.
            var knownDevice = deviceResources.FirstOrDefault(x => x.Resource.PID == contract.Pid);
            
            // Updates only when the known version is strictly greater. For example, known 3 with
            // NewMetadataVersion 2 triggers the update, while 2 against 2, or 2 against 3, does
            // nothing.
            if (knownDevice != null && knownDevice.Resource.Version > contract.NewMetadataVersion)
            {
                // The known resource is passed, not data taken from the contract.
                await _deviceConnectionHandler.UpdateDeviceMetadata(knownDevice);
            }

        }
        

        

        private void RestartServer()
        {
            CloseServer();
            _pipeServer = CreatePipe();
        }

        private void CloseServer()
        {
            if (_pipeServer.IsConnected)
            {
                _pipeServer.Disconnect();
            }

            _pipeServer.Dispose();
            _pipeServer.Close();
        }

        /// <summary>
        /// There is only one attempt; a MissingManifestResourceException is logged and rethrown.
        /// </summary>
        private NamedPipeServerStream CreatePipe()
        {
            _logger.LogInformation("creating pipeserver");
            // One instance per pipe name, so the old pipe is closed before a replacement is
            // created.
            var maxServerInstances = 1;
            try
            {
                var pipe = NamedPipeServerStreamConstructors.New(
                    StaticIpcConstants.BackgroundProcessPipeServerName<MetadataUpdateContract>(),
                    PipeDirection.InOut,
                    maxServerInstances,
                    PipeTransmissionMode.Message,
                    PipeOptions.Asynchronous,
                    inBufferSize: 0,
                    outBufferSize: 0,
                    pipeSecurity: CreateSystemIOPipeSecurity());
                _logger.LogInformation("pipeserver created");
                return pipe;
            }
            catch (MissingManifestResourceException e)
            {
                _logger.LogError("MissingManifestResourceException thrown while creating pipe - maybe another pipe with the same name is already running?", e);
                throw;
            }
        }
        
        private PipeSecurity CreateSystemIOPipeSecurity()
        { 
            var sidString = new System.Security.Principal.SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
            var pipeSecurity = new PipeSecurity();
            // Grants read and write on the pipe to the Authenticated Users group.
            pipeSecurity.SetAccessRule(new PipeAccessRule(sidString, PipeAccessRights.ReadWrite, System.Security.AccessControl.AccessControlType.Allow));
            return pipeSecurity;
        }

        public Task<MetadataUpdateContract> WriteAndRead(MetadataUpdateContract contract)
        {
            throw new System.NotSupportedException();
        }
    }
}
