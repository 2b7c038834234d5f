/*
 * Contract returning an IAudioCommunication for a PID string, and removing one by integer key.
 */
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    public interface IAudioDeviceHandler
    {
        Task<IAudioCommunication> GetOrCreate(string keyPid, string pid);

        Task<IAudioCommunication> GetOrCreate(string pid);

        Task<bool> Remove(int keyPid);
    }
}
