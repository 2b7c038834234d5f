using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// This interface provides client the ability to talk to the interface the
    /// the device itself
    /// It will contain the functionality that is being requested in the <see cref="IFirmwareCommunication" />
    /// </summary>
    public interface IDeviceHandler
    {
        /// <summary>
        /// Loads firmware access from the named library in dllPath for the given product ID.
        /// </summary>
        Task<IFirmwareCommunication> GetOrCreate(int pid, string dllPath, string dllName);

        /// <summary>
        /// Retrieves whether the device is already connected. 
        /// If it is not, an attempt to initialize the wrapper is being made.
        /// </summary>
        /// <param name="devicePid">A device pid related to wrapper dll.</param>
        /// <param name="dllPath">An absolute or relative path to dll</param>
        /// <param name="dllName">A full name of dll file including its extension.</param>
        /// <param name="skipDeviceInitialization">When set to <c>true</c> connection is not being established</param>
        /// <returns><see cref="IFirmwareCommunication"/> instance</returns>
        Task<IFirmwareCommunication> GetOrCreate(int keyPid, int devicePid, string dllPath, string dllName, bool skipDeviceInitialization = false);

        /// <summary>
        /// Points an existing key at a new product ID and library.
        /// </summary>
        Task<bool> Update(int key, int newPid, string dllPath, string dllName);

        /// <summary>
        /// The instance is disposed as well as removed, so references that callers still hold must
        /// not be used afterwards.
        /// </summary>
        Task<bool> RemoveAndDispose(int keyPid);
    }
}
