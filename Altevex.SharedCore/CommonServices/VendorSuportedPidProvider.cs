/*
 * Caches the device ID strings found on USB for two vendor IDs and lets callers add or remove
 * single entries. The cache fills lazily on the first read, add or remove, and a forced readout
 * replaces it. Add and remove share one pattern: copy the list, change the copy and swap it in
 * while holding a one-slot semaphore.
 */
using Microsoft.Extensions.Logging;
using Altevex.SharedCore.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.SharedCore.CommonServices
{
    public class VendorSuportedPidProvider : IVendorSupportedPidProvider
    {
        private const string EvvezoVendorId = "1e7d";
        private const string TBVendorId = "10f5";

        private readonly IEnumerable<string> SupportedVids = new List<string>
        {
            EvvezoVendorId,
            TBVendorId
        };

        private readonly IDeviceUsbReader _deviceUsbReader;
        private readonly ILogger<VendorSuportedPidProvider> _logger;
        /// <summary>
        /// Null until the first readout; each change swaps in a new list instead of editing the old
        /// one.
        /// </summary>
        private IEnumerable<string> _supportedDevices;

        /// <summary>
        /// One slot, so at most one add or remove edits the list at a time.
        /// </summary>
        private SemaphoreSlim _slimSemaphore = new SemaphoreSlim(1);

        public VendorSuportedPidProvider(IDeviceUsbReader deviceUsbReader, ILogger<VendorSuportedPidProvider> logger)
        {
            _deviceUsbReader = deviceUsbReader;
            _logger = logger;
        }

        public async Task<bool> AddSupportedPid(string pid)
        {
            bool res = false;
            if (_supportedDevices == null)
            {
                // Loading first means an add on an empty cache keeps the USB readout and appends
                // to it.
                await GetSupportedPids();
            }
            // Checked without the semaphore to skip locking when the PID is already there, and
            // again inside because another caller may have added it while this one waited.
            if (!_supportedDevices.Contains(pid))
            {
                await _slimSemaphore.WaitAsync();
                if (!_supportedDevices.Contains(pid))
                {
                    var tmp = _supportedDevices.ToList();
                    tmp.Add(pid);
                    res = true;
                    // Publishing the copy in one assignment means a caller enumerating the old
                    // list never sees it change.
                    _supportedDevices = tmp;
                    _logger.LogInformation("Adding " + pid + " to PidProvider list");
                }
                else
                {
                    _logger.LogInformation(pid + " already in PidProvice list - nothing to add");
                }
                _slimSemaphore.Release();
            }
            // True only when this call added the PID.
            return res;
        }

        public async Task<IEnumerable<string>> GetSupportedPids()
        {
            if (_supportedDevices == null)
            {
                _supportedDevices = await _deviceUsbReader.ReadUsbDevicesAsync(SupportedVids);
            }

            return _supportedDevices;
        }

        public async Task<IEnumerable<string>> GetSupportedPidsForceNewReadout()
        {
            // Replaces the cache outright, so PIDs added through AddSupportedPid are gone after
            // this call.
            _supportedDevices = await _deviceUsbReader.ReadUsbDevicesAsync(SupportedVids);

            return _supportedDevices;
        }

        public async Task<IEnumerable<string>> RemoveSupportedPid(string pid)
        {
            if (_supportedDevices == null)
            {
                await GetSupportedPids();
            }
            if (_supportedDevices.Contains(pid))
            {
                await _slimSemaphore.WaitAsync();
                if (_supportedDevices.Contains(pid))
                {
                    var tmp = _supportedDevices.ToList();
                    tmp.Remove(pid);
                    _supportedDevices = tmp;
                    _logger.LogInformation("Removing " + pid + " from PidProvider list");
                }
                else
                {
                    _logger.LogInformation(pid + " not in PidProvider list - nothing to remove");
                }
                _slimSemaphore.Release();
            }
            // Returns the current list whether or not anything was removed.
            return _supportedDevices;
        }
    }
}
