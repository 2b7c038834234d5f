/*
 * Keeps one firmware communication module per integer key in a concurrent dictionary, and builds,
 * swaps and disposes these modules. Lookups of an existing entry take no lock, while creation,
 * removal and replacement run one at a time under a single-permit semaphore. Each of these
 * re-checks the dictionary once it holds the semaphore. A new module is loaded from a DLL path and
 * name, given a logging callback, connected, optionally initialized and then given a status
 * callback. Removal and replacement drop the key's callbacks from the callback factory and dispose
 * the old module.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.Infrastructure.Win64.Firmware;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Utilities;

namespace Altevex.Infrastructure.Win64
{
    public class DeviceHandler : IDeviceHandler
    {
        private readonly IDeviceCallbackFactory _callbackFactory;
        private readonly ILogger<DeviceHandler> _logger;
        /// <summary>
        /// Created with one permit, so it works as an async mutex around every change to _handlers.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim;
        private readonly ILogger<FirmwareCommunication> _fwCommLogger;
        /// <summary>
        /// Maps the cache key to its live module; a key's module may have been built for a
        /// different device PID than the key itself.
        /// </summary>
        private readonly ConcurrentDictionary<int, IFirmwareCommunication> _handlers = new();

        public DeviceHandler(
            ILogger<DeviceHandler> logger,
            IDeviceCallbackFactory cbFactory,
            ILogger<FirmwareCommunication> fwCommLogger
        )
        {
            _callbackFactory = cbFactory;
            _logger = logger;
            _semaphoreSlim = new SemaphoreSlim(1);
            _fwCommLogger = fwCommLogger;
        }

        /// <summary>
        /// Uses the PID both as cache key and as device PID, and always runs device initialization
        /// on creation.
        /// </summary>
        public async Task<IFirmwareCommunication> GetOrCreate(int pid, string dllPath, string dllName)
        {
            return await GetOrCreate(pid, pid, dllPath, dllName, false);
        }

        public async Task<IFirmwareCommunication> GetOrCreate(
            int keyPid,
            int devicePid,
            string dllPath,
            string dllName,
            bool skipDeviceInitialization
        )
        {
            // Fast path without the semaphore: an existing entry is returned at once, even while
            // another caller holds the lock.
            if (_handlers.TryGetValue(keyPid, out var firmwareCommunication))
            {
                return firmwareCommunication;
            }

            await _semaphoreSlim.WaitAsync();

            try
            {
                // Checked again under the semaphore because another caller may have created the
                // entry while this one was waiting.
                if (!_handlers.TryGetValue(keyPid, out firmwareCommunication))
                {
                    // The factory is called through RetryOperation with the arguments 3 and 100
                    // ms.
                    var retry = new RetryOperation<IFirmwareCommunication>(
                        () =>
                            CreateFirmwareCommunication(devicePid, dllPath, dllName, skipDeviceInitialization),
                        3,
                        TimeSpan.FromMilliseconds(100)
                    );
                    try
                    {
                        // The entry is stored only when a module comes back; on failure the key
                        // stays absent, so a later call tries again.
                        _handlers[keyPid] = firmwareCommunication = await retry.RunUntilTimeout();
                    }
                    catch (InvalidOperationException e)
                    {
                        _logger.LogError(
                            e,
                            "Error while trying to create FirmwareCommunication for "
                            + PidConverter.PidIntToString(devicePid, true)
                            + " using "
                            + dllPath
                            + "/"
                            + dllName
                        );
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                // An InvalidOperationException from the inner catch reaches here too and is logged
                // a second time, with the key, before being rethrown.
                _logger.LogError(
                    e,
                    $"Error getting firmware communication DLL '{dllName}' for device '{devicePid}' and key '{keyPid}'."
                );
                throw;
            }
            finally
            {
                _semaphoreSlim.Release();
            }

            // Returned after the semaphore is released; it is either the entry found under the
            // lock or the one just created.
            return firmwareCommunication;
        }

        /// <summary>
        /// Returns true only if this call took the entry out of the dictionary; a missing key gives
        /// false without taking the semaphore.
        /// </summary>
        public async Task<bool> RemoveAndDispose(int keyPid)
        {
            var deleted = false;

            _logger.LogInformation(
                $"Trying to remove and dispose FwComm instance for key "
                + PidConverter.PidIntToString(keyPid, true)
            );
            if (_handlers.ContainsKey(keyPid))
            {
                await _semaphoreSlim.WaitAsync();
                try
                {
                    if (_handlers.ContainsKey(keyPid))
                    {
                        deleted = _handlers.TryRemove(keyPid, out var firmwareCommunication);
                        if (deleted)
                        {
                            _logger.LogInformation(
                                $"Disposed FwComm instance for key: "
                                + PidConverter.PidIntToString(keyPid, true)
                                + " with instance PID: "
                                + PidConverter.PidIntToString(firmwareCommunication.DevicePid, true)
                            );
                            // The key's callbacks are removed before the module is disposed.
                            _callbackFactory.RemoveCallback(keyPid);
                            firmwareCommunication.Dispose();
                        }
                    }
                }
                finally
                {
                    // Released in a finally block so an exception from RemoveCallback or Dispose
                    // does not leave the semaphore held.
                    _semaphoreSlim.Release();
                }
            }

            return deleted;
        }

        /// <summary>
        /// Rebuilds the key's module for newPid only when the PID differs; an absent key or an
        /// unchanged PID returns false and creates nothing.
        /// </summary>
        public async Task<bool> Update(int key, int newPid, string dllPath, string dllName)
        {
            var updatedEntry = false;

            _logger.LogInformation(
                $"Trying to Update FwComm instance for key {PidConverter.PidIntToString(key, true)} and new pid {newPid}"
            );
            if (_handlers.ContainsKey(key))
            {
                await _semaphoreSlim.WaitAsync();
                try
                {
                    _handlers.TryGetValue(key, out var firmwareCommunication);

                    // Example: key 5 with a module built for PID 7 and newPid 7 leaves the entry
                    // as it is and returns false.
                    if (firmwareCommunication.DevicePid != newPid)
                    {
                        _logger.LogInformation(
                            $"Updating FwComm instance for key {PidConverter.PidIntToString(key, true)} and new pid {newPid}"
                        );

                        // The entry is removed and the old module disposed before the replacement
                        // is built; if every retry fails, the key has no entry.
                        _handlers.TryRemove(key, out _);
                        // In this path the module is disposed before its callbacks are removed
                        // from the factory.
                        firmwareCommunication.Dispose();
                        _callbackFactory.RemoveCallback(key);

                        var retry = new RetryOperation<IFirmwareCommunication>(
                            () => CreateFirmwareCommunication(newPid, dllPath, dllName, false),
                            3,
                            TimeSpan.FromMilliseconds(100)
                        );
                        try
                        {
                            _handlers[key] = await retry.RunUntilTimeout();
                        }
                        catch (InvalidOperationException e)
                        {
                            _logger.LogError(
                                e,
                                "Error while trying to create FirmwareCommunication for "
                                + PidConverter.PidIntToString(newPid, true)
                                + " using "
                                + dllPath
                                + "/"
                                + dllName
                            );
                            throw;
                        }

                        // Reached only after the replacement was stored; a failure above rethrows
                        // instead of returning.
                        updatedEntry = true;
                    }
                }
                finally
                {
                    _semaphoreSlim.Release();
                }
            }
            else
            {
                _logger.LogInformation(
                    $"No FwComm instance for "
                    + PidConverter.PidIntToString(key, true)
                    + " initialized - no need to update"
                );
            }

            return updatedEntry;
        }

        /// <summary>
        /// Builds and wires one module, and is run by the RetryOperation in both GetOrCreate and
        /// Update.
        /// </summary>
        private async Task<IFirmwareCommunication> CreateFirmwareCommunication(
            int pid,
            string dllPath,
            string dllName,
            bool skipDeviceInitialization
        )
        {
            // The file check comes before construction, so this exception leaves nothing to
            // dispose.
            if (!File.Exists(Path.Combine(dllPath, dllName)))
            {
                throw new FileNotFoundException(Path.Combine(dllPath, dllName) + " could not be found");
            }

            FirmwareCommunication firmware = null;
            try
            {
                _logger.LogInformation(
                    $"Creating FirmwareCommunication for "
                    + PidConverter.PidIntToString(pid, true)
                );
                firmware = new FirmwareCommunication(dllName, dllPath, pid, _fwCommLogger);

                if (_callbackFactory != null)
                {
                    var action = _callbackFactory.GetOrCreateLoggingCallbackFunc(pid);
                    try
                    {
                        await firmware.SetLoggingCallback(action).ConfigureAwait(false);
                    }
                    catch (NotImplementedException)
                    {
                        // A missing logging callback is tolerated, and setup goes on without it.
                        _logger.LogWarning($"SetLoggingCallback not implemented for {pid}");
                    }
                }

                // Connection gets one extra attempt; only a second false result throws.
                if (!await firmware.OnDeviceConnected())
                {
                    _logger.LogError($"Failing to open connection to {pid}.");
                    if (!await firmware.OnDeviceConnected().ConfigureAwait(false))
                    {
                        throw new InvalidOperationException($"Failed to open connection to {pid}");
                    }
                }

                // When skipped, the module is connected but InitializeDevice is never called.
                if (!skipDeviceInitialization)
                {
                    if (!await firmware.InitializeDevice().ConfigureAwait(false))
                    {
                        _logger.LogError($"Failed to initialize {pid}.");
                        throw new InvalidOperationException(
                            $"Failed to initialize communication with {pid}"
                        );
                    }
                }

                // The status callback is attached last, only after connection and any
                // initialization succeeded.
                if (_callbackFactory != null)
                {
                    var func = _callbackFactory.GetOrCreateStatusCallbackFunc(pid);
                    await firmware.SetFunctionCallback(func).ConfigureAwait(false);
                }

                return firmware;
            }
            catch (Exception e)
            {
                _logger.LogError(
                    e,
                    $"Error while initializing firmware communication module for device PID {pid} and dll '{dllName}'."
                );
                // A partly built module is disposed before rethrowing, so a failed attempt does
                // not leave a loaded module behind.
                firmware?.Dispose();
                throw;
            }
        }
    }
}
