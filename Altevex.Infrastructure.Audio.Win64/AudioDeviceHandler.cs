/*
 * Keeps one IAudioCommunication per integer key, converting PID strings with PidConverter, so
 * callers asking for the same key share one initialized instance. A missing entry is built under a
 * single semaphore, with a second lookup after waiting, so concurrent first requests create it
 * only once. The handler also remembers the last key it reinitialized: a cached entry requested
 * under another key has its Waves side reinitialized before it is returned.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.Infrastructure.Audio.Win64
{
    public class AudioDeviceHandler : IAudioDeviceHandler
    {
        /// <summary>
        /// Key of the last cached entry whose Waves side was reinitialized. It starts at 0 and is
        /// not set when an entry is created.
        /// </summary>
        private int _initializedDevice;
        private IOptions<DeveloperModeConfiguration> _devModeOptions;
        private readonly IVolumeChangeNotifier _volumeChangeNotifier;
        private readonly IHeadsetInitializationParamProvider _initializationParamProvider;
        private readonly ILogger<WavesCommunication> _wavesLogger;
        private readonly ILogger<AudioDeviceHandler> _logger;
        /// <summary>
        /// One permit shared by all keys, so creation, reinitialization and removal for any device
        /// run one at a time.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim;
        /// <summary>
        /// Read without the semaphore on the fast path; writes happen only while the semaphore is
        /// held.
        /// </summary>
        private readonly ConcurrentDictionary<int, IAudioCommunication> _handlers = new();

        public AudioDeviceHandler(ILogger<AudioDeviceHandler> logger, IOptions<DeveloperModeConfiguration> devModeOptions, IVolumeChangeNotifier volumeChangeNotifier, IHeadsetInitializationParamProvider initializationParameterProvider, ILogger<WavesCommunication> wavesLogger)
        {
            _devModeOptions = devModeOptions;
            _volumeChangeNotifier = volumeChangeNotifier;
            _initializationParamProvider = initializationParameterProvider;
            _wavesLogger = wavesLogger;
            _logger = logger;
            _semaphoreSlim = new SemaphoreSlim(1);
        }


        public async Task<IAudioCommunication> GetOrCreate(string pid)
        {
            return await GetOrCreate(PidConverter.PidStringToInt(pid), pid);
        }

        /// <summary>
        /// The key and the device PID may differ: the key picks the cache slot, while the PID
        /// drives the device name and part ID lookup when a new instance is built.
        /// </summary>
        public async Task<IAudioCommunication> GetOrCreate(string keyPid, string pid)
        {
            return await GetOrCreate(PidConverter.PidStringToInt(keyPid), pid);
        }

        private async Task<IAudioCommunication> GetOrCreate(int keyPid, string pid)
        {
            if (!this._handlers.TryGetValue(keyPid, out var value))
            {
                await _semaphoreSlim.WaitAsync();
                try
                {
                    if (!this._handlers.TryGetValue(keyPid, out value))
                    {
                        this._handlers[keyPid] = value = await CreateAudioCommunication(keyPid, PidConverter.PidStringToInt(pid));
                    }
                } catch (Exception ex)
                {
                    _logger.LogError(ex, $"Error getting audio communicationfor device '{pid}' and key '{keyPid}'.");
                    throw;
                }
                finally
                {
                    _semaphoreSlim.Release();
                }
            }
            else if (_initializedDevice != keyPid)
            {
                // Creating an entry does not record its key. For key A, the first call creates the
                // entry, the second reinitializes Waves and records A, and the third returns
                // directly. A later call for a cached key B reinitializes B and records it. The
                // key is recorded whatever bool ReinitializeWaves returns.
                await _semaphoreSlim.WaitAsync();
                try
                {
                    if (_initializedDevice != keyPid)
                    {
                        await ReinitializeAudioComunication(value);
                        _initializedDevice = keyPid;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, $"Error getting audio communicationfor device '{pid}' and key '{keyPid}'.");
                    throw;
                }
                finally
                {
                    _semaphoreSlim.Release();
                }
            }

            return value;
        }

        /// <summary>
        /// Returns false when the key is absent, including when another caller removed it between
        /// the first check and acquiring the semaphore.
        /// </summary>
        public async Task<bool> Remove(int keyPid)
        {
            bool deleted = false;
            if (this._handlers.ContainsKey(keyPid))
            {
                await _semaphoreSlim.WaitAsync();
                if (this._handlers.ContainsKey(keyPid))
                {
                    deleted = this._handlers.TryRemove(keyPid, out var _);
                }
                _semaphoreSlim.Release();
            }

            return deleted;
        }

        private async Task ReinitializeAudioComunication(IAudioCommunication result)
        {
            await result.ReinitializeWaves();
        }

        private async Task<IAudioCommunication> CreateAudioCommunication(int keyPid, int pid)
        {
            try
            {
                var result = new AudioCommunication(_devModeOptions, _wavesLogger);
                // The integer PID is converted back to a string for the parameter provider. The
                // device's FullName is the text DeviceAudioGuid matches against endpoint names.
                var deviceName = await this._initializationParamProvider.GetDeviceName(PidConverter.PidIntToString(pid, true));
                (int volumeId, int muteId) = await this._initializationParamProvider.GetIPartIds(PidConverter.PidIntToString(pid, true));
                // Without a notifier the instance gets no callback, so endpoint volume changes go
                // nowhere. The bool from Initialize is not checked, so the instance is cached even
                // if a backend reported false; only exceptions abort creation, and those are
                // logged and rethrown.
                if (_volumeChangeNotifier != null)
                {
                    await result.Initialize(pid, (b, vol, mute, source) =>
                    {
                        _volumeChangeNotifier.NotifyVolumeChange(b, vol, mute, source);
                    }, deviceName.FullName, volumeId, muteId);
                }
                else
                {
                    await result.Initialize(pid, null, deviceName.FullName, volumeId, muteId);
                }

                return result;
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"Error while initializing firmware communication module for device PID {pid}.");
                throw;
            }
        }
    }
}
