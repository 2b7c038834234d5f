/*
 * Sends light-effect contracts one-way to a background process over a named pipe whose name is
 * derived from LightEffectContract. The constructor starts connecting without waiting. Each
 * contract is serialized to JSON and handed to the injected reader/writer. Reading and
 * request-reply throw NotSupportedException.
 */
using Microsoft.Extensions.Logging;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.IPC;
using Altevex.SharedCore.IPC.Contracts;
using Newtonsoft.Json;
using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.Infrastructure.IPC
{
    [Obsolete]
    public class AimoIpcClient : IIPcHandler<LightEffectContract>, IDisposable
    {
        /// <summary>
        /// Owned by this instance and released in Dispose.
        /// </summary>
        private NamedPipeClientStream _pipeClient;
        private IPipeStreamReaderWriter _streamReaderWriter;
        private ILogger<AimoIpcClient> _logger;
        private readonly string _pipeName;

        public AimoIpcClient(IPipeStreamReaderWriter pipeStreamReaderWriter, ILogger<AimoIpcClient> logger)
        {
            _pipeName = StaticIpcConstants.BackgroundProcessPipeServerName<LightEffectContract>();
            _pipeClient = new NamedPipeClientStream(_pipeName);
            _streamReaderWriter = pipeStreamReaderWriter;
            // The connect task is not awaited, so the constructor returns at once and IsConnected
            // stays false until the pipe server accepts.
            _pipeClient.ConnectAsync();
            _logger = logger;
        }

        public async Task Write(string message)
        {
            // When disconnected, the message is dropped with a warning rather than waiting for the
            // connection.
            if (_pipeClient.IsConnected)
            {
                try
                {
                    await _streamReaderWriter.WriteToStream(_pipeClient, message).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    // Write failures are logged and swallowed, so callers never see a fault from
                    // this method.
                    _logger.LogError(e, "Exception thrown while trying to write to conected pipe");
                }
            }
            else
            {
                _logger.LogWarning("Not connected to Pipeserver " + _pipeName);
            }
        }

        public void Dispose()
        {
            _pipeClient.Close();
            _pipeClient.Dispose();
        }

        public async Task Write(LightEffectContract aimoContract)
        {
            var serialized = JsonConvert.SerializeObject(aimoContract);
            await Write(serialized).ConfigureAwait(false);
        }

        public Task StartReader(CancellationToken token)
        {
            // This client only writes; any attempt to read throws.
            throw new NotSupportedException();
        }

        public void StopReader()
        {
            throw new NotSupportedException();
        }

        public Task<LightEffectContract> WriteAndRead(LightEffectContract contract)
        {
            throw new NotSupportedException();
        }
    }
}
