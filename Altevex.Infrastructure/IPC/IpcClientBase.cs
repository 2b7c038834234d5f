/*
 * Sends JSON-serialized contracts of type T to the background process over a named pipe on the
 * local machine, and can wait a limited time for a reply of the same type. The pipe name depends
 * on T, and the pipe client is created and starts connecting in the constructor. Write tries once;
 * if that throws, it replaces the pipe client up to three times and resends on the first reconnect
 * that succeeds. WriteAndRead builds on Write and turns a timeout, an error or an unreadable reply
 * into null. The class only acts as a client, so the reader-loop methods of the interface are not
 * supported.
 */
using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.IPC;
using Altevex.SharedCore.IPC.Contracts;
using Newtonsoft.Json;

namespace Altevex.Infrastructure.IPC
{
    public class IpcClientBase<T> : IIPcHandler<T> where T : Contract
    {
        /// <summary>
        /// This is in seconds, and WriteAndRead waits at most this long for a reply.
        /// </summary>
        private const int WaitForAnswerTimeout = 5;
        /// <summary>
        /// "." is the named-pipe server name for the local machine.
        /// </summary>
        private const string LocalPc = ".";
        /// <summary>
        /// Not readonly because TryReconnectPipe replaces it, so Dispose always closes whichever
        /// instance is current.
        /// </summary>
        private NamedPipeClientStream _pipeClient;
        private readonly IPipeStreamReaderWriter _streamReaderWriter;
        private readonly ILogger<IpcClientBase<T>> _logger;
        private readonly string _pipeName;

        public IpcClientBase(
            IPipeStreamReaderWriter pipeStreamReaderWriter, 
            ILogger<IpcClientBase<T>> logger)
        {
            // Each contract type maps to its own pipe server name, so clients for different T use
            // different pipes.
            _pipeName = StaticIpcConstants.BackgroundProcessPipeServerName<T>();
            _pipeClient = CreatePipeClient();
            _streamReaderWriter = pipeStreamReaderWriter;

            // intentionally not awaited! By the time the client wants to write a message,
            // we should be connected to the server that was hopefully spun up before
            _pipeClient.ConnectAsync();
            
            _logger = logger;
        }

        public void Dispose()
        {
            _pipeClient.Close();
            _pipeClient.Dispose();
        }

        public Task StartReader(CancellationToken token)
        {
            // The reply is read inside WriteAndRead, so this client never runs a separate reader
            // loop.
            throw new NotSupportedException();
        }

        public void StopReader()
        {
            throw new NotSupportedException();
        }

        public async Task Write(string message)
        {
            // A missing connection is only logged, and the write is still attempted; the catch
            // below handles any failure.
            if (!_pipeClient.IsConnected)
            {
                _logger.LogError($"Not connected to Pipeserver {_pipeName}");
            }

            try
            {
                await _streamReaderWriter.WriteToStream(_pipeClient, message).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "Attempt to send message to service failed, retrying..");

                try
                {
                    _logger.LogInformation("Attempting to reconnect to background service");

                    // Up to three reconnect attempts, each waiting up to 1000 ms. If all three
                    // time out, the loop ends and Write returns normally without having sent the
                    // message.
                    for (var i = 0; i < 3; i++)
                    {
                        if (await TryReconnectPipe().ConfigureAwait(false))
                        {
                            await _streamReaderWriter.WriteToStream(_pipeClient, message).ConfigureAwait(false);
                            return;
                        }
                    }
                }
                catch (Exception retryException)
                {
                    // Catches exceptions from TryReconnectPipe other than timeouts, and failures
                    // of the resend itself. None of them reach the caller.
                    _logger.LogError(retryException, "Unknown error occured while sending a message to the service.");
                }
            }
        }

        public async Task Write(T contract)
        {
            var serializedMessage = JsonConvert.SerializeObject(contract);
            await Write(serializedMessage).ConfigureAwait(false);
        }

        public async Task<T?> WriteAndRead(T contract)
        {
            // Write handles its own failures, so the read below is attempted even if the message
            // was never sent.
            await Write(contract).ConfigureAwait(false);
            
            try
            {
                var readResultTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(WaitForAnswerTimeout));
                var cancellationToken = readResultTokenSource.Token;

                try
                {
                    // The token cancels the read after WaitForAnswerTimeout seconds; that
                    // cancellation is caught below and returned as null without logging.
                    var answerToken = await _streamReaderWriter.ReadFromStream(_pipeClient, cancellationToken);
                    var readResult = JsonConvert.DeserializeObject<T>(answerToken);
                    // A null result is logged but still returned, so callers see the same null as
                    // for a timeout.
                    if (readResult == null)
                    {
                        _logger.LogError($"Invalid answer recevied: {answerToken}");
                    }

                    return readResult;
                }
                catch (TaskCanceledException)
                {
                    return null;
                }
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, $"Exception thrown while trying to read from {_pipeName}");
                return null;
            }
        }

        private async Task<bool> TryReconnectPipe()
        {
            try
            {
                // The old stream is closed and disposed before a fresh one is created, because the
                // replacement gets a new instance rather than reusing the broken one.
                _pipeClient.Close();
                _pipeClient.Dispose();

                _pipeClient = CreatePipeClient();
                await _pipeClient.ConnectAsync(1000).ConfigureAwait(false);

                return true;
            }
            catch (TimeoutException timeout)
            {
                _logger.LogWarning(timeout, "IPC pipe reconnect attempt was unsuccessful.");
                return false;
            }
        }

        private NamedPipeClientStream CreatePipeClient()
        {
            // InOut lets the same stream carry both the request and the reply, and Asynchronous
            // enables the async reads and writes used here.
            return new NamedPipeClientStream(LocalPc, _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        }
    }
}
