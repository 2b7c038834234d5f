/*
 * Contract for a disposable IPC channel of Contract messages: a cancellable reader, one-way writes
 * and write-then-read requests.
 */
using Altevex.SharedCore.IPC.Contracts;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    public interface IIPcHandler<T> : IDisposable where T : Contract
    {
        Task StartReader(CancellationToken token);

        void StopReader();

        Task Write(T contract);

        Task<T> WriteAndRead(T contract);
    }
}
