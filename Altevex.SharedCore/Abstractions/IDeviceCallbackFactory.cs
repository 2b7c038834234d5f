using System;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// This is not a client as such abstraction. It provides abstractions over <see cref="IDeviceHandler"/> callback functions that are provided when an instance is
    /// requested
    /// The goal of this class is to make <see cref="IDeviceHandler"/> and <see cref="IFirmwareCommunication"/> less cluttered
    /// to make testing easier
    /// Every message that arrives in those callback functions from individual device, are being routed further to different
    /// underlying/upper layers
    /// </summary>
    public interface IDeviceCallbackFactory
    {
        /// <summary>
        /// One status and one logging callback per product ID. Calling GetOrCreate again for the
        /// same ID returns the existing one.
        /// </summary>
        Func<int, byte[], Task> GetOrCreateStatusCallbackFunc(int pid);

        Action<int, string, int> GetOrCreateLoggingCallbackFunc(int pid);

        /// <summary>
        /// Returns a bool, which callers can use to tell whether a callback was registered for the
        /// ID.
        /// </summary>
        bool RemoveCallback(int pid);
    }
}
