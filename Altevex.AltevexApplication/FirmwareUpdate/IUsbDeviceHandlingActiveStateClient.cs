/*
 * Turns USB device handling on or off for the pids given in one string, returning a success bool.
 */
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.FirmwareUpdate;

public interface IUsbDeviceHandlingActiveStateClient
{
    Task<bool> Set(string pids, bool activeState);
}
