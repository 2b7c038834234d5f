/*
 * Request listing the devices, each identified by a plain string, whose firmware should be checked
 * for updates.
 */
using System.Collections.Generic;

namespace Altevex.AltevexApplication.FirmwareUpdate.Commands
{
    public class FirmwareUpdateCheckBackgroundRequest
    {
        public FirmwareUpdateCheckBackgroundRequest(IEnumerable<string> devicesForUpdateCheck)
        {
            DevicesForUpdateCheck = devicesForUpdateCheck;
        }

        public IEnumerable<string> DevicesForUpdateCheck { get; }
    }
}
