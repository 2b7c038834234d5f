/*
 * Answers PortNegotiationContract requests, on the pipe set up by IpcServerBase, with the port
 * reported by IPortNegotiationReader. The content of the incoming contract is not read.
 */
using Microsoft.Extensions.Logging;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.IPC.Contracts;
using System;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.IPC
{
    public class PortNegotiationPipeServer : IpcServerBase<PortNegotiationContract>
    {
        private readonly ILogger<PortNegotiationPipeServer> _logger;
        private readonly IPortNegotiationReader _portAccessor;
        
        public PortNegotiationPipeServer(IPipeStreamReaderWriter pipeStream, ILogger<PortNegotiationPipeServer> logger, IPortNegotiationReader portAccessor) : base(pipeStream, logger)
        {
            _logger = logger;
            _portAccessor = portAccessor;
        }
        
        public override async Task ProcessContract(PortNegotiationContract contract)
        {
            ushort port = 0;
            try
            {
                port = await _portAccessor.GetNegotiatedPort();
            }
            catch (InvalidOperationException e)
            {
                // When the reader throws InvalidOperationException, the reply is a serialized
                // null, which a client receives as null instead of a contract.
                Write(null);
                return;
            }
            
            // Write in the base class runs synchronously, so the reply is sent before this method
            // returns.
            Write(new PortNegotiationContract{Port = port});
            
        }
    }
}
