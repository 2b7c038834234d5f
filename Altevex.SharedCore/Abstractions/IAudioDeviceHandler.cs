using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// Gives out audio instances keyed by product ID. The string overloads create them, while
    /// Remove takes an int key.
    /// </summary>
    public interface IAudioDeviceHandler
    {
        Task<IAudioCommunication> GetOrCreate(string keyPid, string pid);

        Task<IAudioCommunication> GetOrCreate(string pid);

        /// <summary>
        /// Called like IDeviceHandler.GetOrCreate. Audio loads no per-device library, so the
        /// library path and name are not used; the pid is both key and device.
        /// </summary>
        Task<IAudioCommunication> GetOrCreate(int pid, string dllPath, string dllName);

        Task<bool> Remove(int keyPid);
    }
}
