/*
 * Keeps a list of connected devices and a PID lookup that stay in step: ManuallyAddDevice writes
 * both and ClearConnectedDevices empties both. AllDevices is created empty, and
 * AutoCreateAllDevices only reports whether it already holds entries without adding any.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX.Devices
{
    /// <summary>
    /// Tracks known devices and connected devices; connected devices are also looked up by PID.
    /// </summary>
    public class AimoDevices
    {
        public List<AimoDevice> AllDevices;

        public List<AimoDevice> ConnectedDevices;

        private Dictionary<string, AimoDevice> PidConectedDictionary = new Dictionary<string, AimoDevice>();

        public AimoDevices()
        {
            AllDevices = new List<AimoDevice>();
            ConnectedDevices = new List<AimoDevice>();

            AutoCreateAllDevices();
        }

        public AimoDevice GetDeviceByPID(string pid)
        {
            // The dictionary indexer throws KeyNotFoundException for a PID that was never added or
            // has been cleared.
            return PidConectedDictionary[pid];
        }

        public void ClearConnectedDevices()
        {
            ConnectedDevices.Clear();
            PidConectedDictionary.Clear();
        }

        public bool ManuallyAddDevice(AimoDevice device)
        {

            // Contains uses reference equality because AimoDevice does not override Equals, so a
            // second object with the same Pid is still added to the list and takes over that PID's
            // dictionary entry.
            if (!ConnectedDevices.Contains(device))
            {
                ConnectedDevices.Add(device);
                PidConectedDictionary[device.Pid] = device;
                return true;
            }
            else
                return false;
        }

        private bool AutoCreateAllDevices()
        {
            if (AllDevices.Count > 0)
                return true;

            return false;
        }
    }
}
