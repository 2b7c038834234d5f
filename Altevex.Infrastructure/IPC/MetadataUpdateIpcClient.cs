/*
 * Sends metadata-update messages as JSON over a named pipe to a background process's pipe server,
 * whose name is derived from the contract type. Writing is the only supported operation; reading
 * and request-response calls throw NotSupportedException.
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

namespace Altevex.Infrastructure.IPC;

public class MetadataUpdateIpcClient : IIPcHandler<MetadataUpdateContract>, IDisposable
{
    private NamedPipeClientStream _pipeClient;
    private IPipeStreamReaderWriter _streamReaderWriter;
    private ILogger<MetadataUpdateIpcClient> _logger;
    private readonly string _pipeName;


    public MetadataUpdateIpcClient(IPipeStreamReaderWriter pipeStreamReaderWriter, 
        ILogger<MetadataUpdateIpcClient> logger)
    {
        _pipeName = StaticIpcConstants.BackgroundProcessPipeServerName<MetadataUpdateContract>();
        _pipeClient = new NamedPipeClientStream(_pipeName);
        _streamReaderWriter = pipeStreamReaderWriter;
        // ConnectAsync is not awaited, so the connection completes in the background. A Write
        // before it succeeds only logs a warning, and the message is dropped.
        _pipeClient.ConnectAsync();
        _logger = logger;
    }

    public async Task Write(string message)
    {
        // Write failures are logged and swallowed, so callers never see an exception from a send.
        if (_pipeClient.IsConnected)
        {
            try
            {
                await _streamReaderWriter.WriteToStream(_pipeClient, message).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Exception thrown while trying to write to conected pipe");
            }
        }
        else
        {
            _logger.LogWarning("Not connected to Pipeserver " + _pipeName);
        }
    }

    /// <summary>
    /// Close and then Dispose release the pipe; the injected reader-writer is not disposed here.
    /// </summary>
    public void Dispose()
    {
        _pipeClient.Close();
        _pipeClient.Dispose();
    }
    public async Task Write(MetadataUpdateContract updateContract)
    {
        var contractJson = JsonConvert.SerializeObject(updateContract);
        await Write(contractJson).ConfigureAwait(false);
    }

    public Task StartReader(CancellationToken token)
    {
        throw new NotSupportedException();
    }

    public void StopReader()
    {
        throw new NotSupportedException();
    }

    public Task<MetadataUpdateContract> WriteAndRead(MetadataUpdateContract contract)
    {
        throw new NotSupportedException();
    }
}
