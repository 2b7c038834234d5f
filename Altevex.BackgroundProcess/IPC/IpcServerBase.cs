/*
 * Runs a single-client named-pipe server for one contract type. StartReader creates the pipe and
 * starts a reader that waits for a client and reads messages until the client disconnects. Each
 * message is turned into a T with Json.NET and handed to the derived class's ProcessContract.
 * Derived classes reply through Write, which serializes a T onto the pipe instance the reader is
 * using, so replies only reach the client connected at that moment. After every disconnect, and on
 * InvalidOperationException, the pipe object is closed and replaced with a fresh one under the
 * same name. StartReader must run before Write, because only StartReader creates the first pipe.
 */
using System;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.Abstractions;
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
    /// <summary>
    /// IPC server based on named pipes. Serves as an inbound connection foe <see cref="IIpcClient"/> type connections.
    /// Provides an abstract for connection and disconnection logic for all its derived classes.
    /// </summary>
    public abstract class IpcServerBase<T> : IIPcHandler<T> where T : Contract
    {
        /// <summary>
        /// Pause in milliseconds between reader-loop iterations, so a wait that fails at once is
        /// retried at most about every 10 ms instead of in a tight loop.
        /// </summary>
        private const int ThreadSleep = 10;
        
        /// <summary>
        /// Replaced by RestartServer after each client session and shared between the reader and
        /// any caller of Write, so code must read the field each time rather than keep a reference.
        /// </summary>
        private NamedPipeServerStream _pipeServer;
        /// <summary>
        /// Set when a client connects and cleared when its session ends, so the pipe is rebuilt
        /// once per session.
        /// </summary>
        private bool _connectionWasEstablished;
        private Thread _pipeReaderThread;
        private IPipeStreamReaderWriter _streamReaderWriter;
        private readonly ILogger<IpcServerBase<T>> _logger;
        /// <summary>
        /// Kept in a field so that the thread's lambda reads the token that was passed to
        /// StartReader.
        /// </summary>
        private CancellationToken _readerCancellationToken;

        /// <summary>
        /// Called by the reader for every message that deserializes to a non-null T. It is awaited,
        /// so the next message is not read until it finishes.
        /// </summary>
        public abstract Task ProcessContract(T contract);
        
        public IpcServerBase(IPipeStreamReaderWriter pipeStreamReaderWriter, ILogger<IpcServerBase<T>> logger)
        {
            _streamReaderWriter = pipeStreamReaderWriter;
            _logger = logger;
        }

        public void Dispose()
        {
            
        }

        public Task StartReader(CancellationToken token)
        {
            _pipeServer = CreatePipe();
            _readerCancellationToken = token;
            // The lambda is async, so the thread only runs until the first await inside
            // ReaderLoop, and the rest of the loop continues on thread-pool continuations.
            // StartReader returns before any client connects.
            _pipeReaderThread = new Thread(async () => await ReaderLoop(_readerCancellationToken));
            _pipeReaderThread.Start();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The reader stops only when the token given to StartReader is cancelled.
        /// </summary>
        public void StopReader()
        {
            throw new NotSupportedException();
        }

        public Task Write(T contract)
        {
            // A missing client is only logged; the write is still attempted.
            if (_pipeServer.IsConnected == false)
            {
                _logger.LogWarning("pipe not connected");
            }
            
            var msg = JsonConvert.SerializeObject(contract);

            try
            {
                // A failed write is logged and rethrown to the caller, which for replies is
                // ProcessContract running on the reader.
                _streamReaderWriter.WriteToStream(_pipeServer, msg);
                _logger.LogInformation($"written {msg}");
            }
            catch (Exception e)
            {
                _logger.LogError("unable to write to stream", e);
                throw;
            }
            
            return Task.CompletedTask;
        }

        
        /// <summary>
        /// Malformed JSON is logged and the message is dropped without stopping the reader. JSON
        /// that deserializes to null, such as the literal null, is ignored without a log entry.
        /// </summary>
        public async Task ParseMessage(string msg)
        {
            T contract;
            try
            {
                contract = JsonConvert.DeserializeObject<T>(msg);
            }
            catch (JsonException e)
            {
                _logger.LogError(e, "Failed to parse message " + Environment.NewLine + $"'{msg}'");
                return;
            }

            if (contract != null)
            {
                await ProcessContract(contract);
            }
        }

        private async Task ReaderLoop(CancellationToken token)
        {
            while (token.IsCancellationRequested == false)
            {
                try
                {
                    // Waits until a client connects or the token is cancelled; cancellation
                    // surfaces as OperationCanceledException, which is handled below.
                    await _pipeServer.WaitForConnectionAsync(token);
                    _connectionWasEstablished = true;
                    _logger.LogInformation("connected");
                    
                    while (_pipeServer.IsConnected)
                    {
                        // Reads ignore the token, so cancellation is only noticed after the client
                        // disconnects and the outer loop checks again.
                        var msg = await _streamReaderWriter.ReadFromStream(_pipeServer, CancellationToken.None);
                        _logger.LogInformation($"read message: {msg}");
                        await ParseMessage(msg);
                    }

                    // The session is over, so the pipe is closed and rebuilt and the next
                    // iteration waits on a fresh instance.
                    if (_connectionWasEstablished)
                    {
                        _connectionWasEstablished = false;
                        RestartServer();
                    }
                }
                catch (InvalidOperationException e)
                {
                    // The pipe is rebuilt and the loop goes on waiting for the next client.
                    RestartServer();
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    // Only cancellation of this loop's own token ends it this way; an
                    // OperationCanceledException while the token is not cancelled falls to the
                    // general handler.
                    break;
                }
                catch (Exception e)
                {
                    // Any other failure, including one thrown by ProcessContract, is logged and
                    // rethrown, which ends the loop.
                    _logger.LogError("error while reading message", e, e.Message);
                    throw;
                }
                
                // Reached after a session ends or after a restart, so each new wait starts at
                // least 10 ms after the last one.
                await Task.Delay(ThreadSleep);
            }
            
            // Reached only after the token has been cancelled.
            CloseServer();
        }


        private void RestartServer()
        {
            CloseServer();
            _pipeServer = CreatePipe();
        }

        /// <summary>
        /// Disconnects any connected client before releasing the pipe; shutdown and restart both
        /// use this same sequence.
        /// </summary>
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
        /// Makes up to maxRetries attempts. A MissingManifestResourceException waits 1.5 s and
        /// tries again, so a persistent failure costs 4 waits, about 6 s, before the last attempt
        /// logs and the method throws InvalidOperationException. Any other exception escapes at
        /// once without a retry.
        /// </summary>
        private NamedPipeServerStream CreatePipe()
        {
            _logger.LogInformation("creating pipeserver");
            // Only one server instance may exist under this name, which is why the old pipe is
            // closed before a new one is made.
            var maxServerInstances = 1;
            const int maxRetries = 5;
            for (var i = 0; i < maxRetries; i++)
            {
                try
                {
                    // The pipe name comes from the contract type, so each derived server listens
                    // on its own pipe. Message mode keeps each write as one message.
                    var pipe = NamedPipeServerStreamConstructors.New(
                        StaticIpcConstants.BackgroundProcessPipeServerName<T>(),
                        PipeDirection.InOut,
                        maxServerInstances,
                        PipeTransmissionMode.Message,
                        PipeOptions.Asynchronous,
                        inBufferSize: 0,
                        outBufferSize: 0,
                        pipeSecurity: CreateSystemIOPipeSecurity());
                    _logger.LogInformation($"pipeserver for contract '{typeof(T).Name}' created");
                    return pipe;
                }
                catch (MissingManifestResourceException e)
                {
                    // initializing the pipe seemingly fails sometimes, with an exception that says we are missing a resource
                    // thats why we make 5 tries and after that give up, the server will restart by itself
                    if (i < maxRetries - 1)
                    {
                        _logger.LogWarning("Retrying pipe initialization");
                        Thread.Sleep(1500);
                        continue;
                    }
                    _logger.LogError(e, "MissingManifestResourceException thrown while creating pipe - maybe another pipe with the same name is already running?");
                    _logger.LogError(e, "Pipe reinitialization retry limit reached");
                }
            }
            
            throw new InvalidOperationException("Pipe initialization failed");
        }
        
        private PipeSecurity CreateSystemIOPipeSecurity()
        { 
            var sidString = new System.Security.Principal.SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
            var pipeSecurity = new PipeSecurity();
            // Grants read and write to the Authenticated Users group; this is the only rule added
            // to the new PipeSecurity.
            pipeSecurity.SetAccessRule(new PipeAccessRule(sidString, PipeAccessRights.ReadWrite, System.Security.AccessControl.AccessControlType.Allow));
            return pipeSecurity;
        }

        /// <summary>
        /// Not supported; requests and replies go through ProcessContract and Write instead.
        /// </summary>
        public Task<T> WriteAndRead(T contract)
        {
            throw new NotSupportedException();
        }
    }
}
