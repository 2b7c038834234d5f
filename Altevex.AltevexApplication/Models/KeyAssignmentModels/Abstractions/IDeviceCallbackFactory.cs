/*
 * Declares a factory that returns, for a given pid, a callback taking an int and a byte array.
 */
namespace Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;

public interface IDeviceCallbackFactory
{
    public Action<int, byte[]> GetOrCreateCallbackFunc(int pid);
}
