/*
 * Standalone named-pipe server for LightEffectContract, marked [Obsolete], with its own copy of
 * the pipe setup rather than deriving from IpcServerBase. StartReader creates the pipe and starts
 * a reader that waits for a client and sends it the plain text Connected. It then reads and parses
 * messages until the client leaves, after which the pipe is rebuilt. Messages are deserialized
 * with Json.NET and dispatched on their Action. Only the string overload of Write sends data; the
 * contract overloads throw NotSupportedException.
 */
using System;
using System.IO;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.IlluminationEffects;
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
    [Obsolete]
    public class LightEffectIpcServer : IIPcHandler<LightEffectContract>
    {
        /// <summary>
        /// Milliseconds the reader sleeps between loop iterations.
        /// </summary>
        private const int ThreadSleep = 10;
        
        /// <summary>
        /// Replaced on every restart and shared by the reader and Write.
        /// </summary>
        private NamedPipeServerStream _pipeServer;
        private bool _connectionWasEstablished;
        private Thread _pipeReaderThread;
        private CancellationToken _readerCancellationToken;
        private IPipeStreamReaderWriter _streamReaderWriter;
        private IEffectHandler _effectHandler;

        private readonly ILogger<LightEffectIpcServer> _logger;
        
        public LightEffectIpcServer(IPipeStreamReaderWriter pipeStreamReaderWriter, IEffectHandler effectHandler, ILogger<LightEffectIpcServer> logger)
        {
            _streamReaderWriter = pipeStreamReaderWriter;
            _effectHandler = effectHandler;
            _logger = logger;
        }

        public Task StartReader(CancellationToken token)
        {
            _pipeServer = CreatePipe();
            _readerCancellationToken = token;
            // The lambda is async, so the thread ends at the first await and the loop continues on
            // thread-pool continuations.
            _pipeReaderThread = new Thread(async () => await ReaderLoop(_readerCancellationToken));
            _pipeReaderThread.Start();
            return Task.CompletedTask;
        }

        public void StopReader()
        {
            
        }

        /// <summary>
        /// Writes the raw text without JSON encoding; the reader uses it to send the greeting.
        /// </summary>
        public Task Write(string message)
        {
            _streamReaderWriter.WriteToStream(_pipeServer, message);
            return Task.CompletedTask;
        }
        

        public void Dispose()
        {
            
        }

        
        private async Task ReaderLoop(CancellationToken stoppingToken)
        {
            while (stoppingToken.IsCancellationRequested == false)
            {

                try
                {
                    // Only InvalidOperationException is handled below; any other exception from
                    // this wait, from the reads or from parsing leaves the loop.
                    await _pipeServer.WaitForConnectionAsync(stoppingToken);
                    _connectionWasEstablished = true;
                    // Clients of this pipe receive this plain-text greeting before anything else.
                    await Write("Connected");
                
                    while (_pipeServer.IsConnected)
                    {
                        // Reads ignore the token, so a stop request is only seen after the client
                        // disconnects.
                        var msg = await _streamReaderWriter.ReadFromStream(_pipeServer, CancellationToken.None);
                        _logger.LogDebug($"read message: {msg}");
                        // Parsing is synchronous, so each message is handled fully before the next
                        // read.
                        ParseMessage(msg);
                    }
                
                    if (_connectionWasEstablished)
                    {
                        _connectionWasEstablished = false;
                        // The session has ended, so the pipe is rebuilt and the next iteration
                        // waits on a fresh instance.
                        RestartServer();
                    }
                }
                catch (InvalidOperationException e)
                {
                    RestartServer();
                }
                
                // Thread.Sleep blocks whichever pool thread runs the loop continuation for 10 ms.
                Thread.Sleep(ThreadSleep);
            }
            
            CloseServer();
        }


        /// <summary>
        /// Malformed JSON is logged and dropped, and a null result is ignored. Only
        /// FileNotFoundException from handling the action is caught here; anything else propagates
        /// into ReaderLoop.
        /// </summary>
        private void ParseMessage(string msg)
        {
            LightEffectContract contract;
            try
            {
                contract = JsonConvert.DeserializeObject<LightEffectContract>(msg);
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
            
            _logger.LogInformation($"Received Aimo contract message: {msg}");

            try
            {
                // Actions not listed match no case and are ignored.
                switch (contract.Action)
                {
                    case EffectAction.Activate:
                        var effect = new AimoEffect(IlluminationEffects.Aimo.Extensions.ColorExtensions.AllColorsInList(180));
                        var devices = contract.Devices;
                        break;
                    case EffectAction.Deactivate:
                        break;
                }
            }
            catch (FileNotFoundException e)
            {
                _logger.LogError(e, "Failed to handle Aimo command from message " + Environment.NewLine + $"'{msg}'");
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
        /// A MissingManifestResourceException is logged and rethrown at once, with no retry.
        /// </summary>
        private NamedPipeServerStream CreatePipe()
        {
            _logger.LogInformation("creating pipeserver");
            // One server instance per name, so the previous pipe must be closed before this is
            // called again.
            var maxServerInstances = 1;
            try
            {
                var pipe = NamedPipeServerStreamConstructors.New(
                    StaticIpcConstants.BackgroundProcessPipeServerName<LightEffectContract>(),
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

        /// <summary>
        /// Contract writes are not supported; only the string overload sends data.
        /// </summary>
        public Task Write(LightEffectContract obj)
        {
            throw new NotSupportedException();
        }

        public Task<LightEffectContract> WriteAndRead(LightEffectContract contract)
        {
            throw new NotSupportedException();
        }
    }
}
