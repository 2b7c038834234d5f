/*
 * Keeps firmware communication objects in step with which known devices are plugged in over USB
 * and, for wireless ones, whether they report being connected. Start reads the known device
 * metadata and builds communications for plugged-in devices. It applies each connected or wired
 * device's lighting setting, registers the USB watcher, and starts a thread that reads device
 * status reports from the callback channel. After that, USB add and remove events and channel
 * reports update _deviceConnectionCache, rebuild or repoint communications, start or stop the
 * AimoEffect, and broadcast changes to every hub client. Communications are stored under the
 * metadata's Resource.PID, while the device pid passed alongside it is whichever paired pid is
 * present.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.DeviceCallback;
using Altevex.BackgroundProcess.DeviceCallback.Events;
using Altevex.BackgroundProcess.IlluminationEffects;
using Altevex.BackgroundProcess.LightConfiguration.Abstractions;
using Altevex.BackgroundProcess.Metadata;
using Altevex.BackgroundProcess.SignalR;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Abstractions.SignalR;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceState;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.SharedCore.Messaging.Channels;
using Microsoft.AspNetCore.SignalR;
using ConnectionStatus = Altevex.SharedCore.Abstractions.ConnectionStatus;

namespace Altevex.BackgroundProcess.Services
{
    /// <summary>
    /// The DeviceConnectionHandler initializes the first device communication.
    /// That is: the device driver is loaded and the device is queried about their status.
    /// Additionally it watches out for USB changes and disposes/creates new FirmwareCommunications.
    /// </summary>
    public class DeviceConnectionHandler : IDeviceConnectionHandler
    {
        /// <summary>
        /// When true, wireless devices found not connected are polled in PollConnectionStatus
        /// instead of getting a communication once, and OnWirelessDeviceConnected does nothing.
        /// </summary>
        private readonly bool _useConnectionStatusPolling = false;

        private readonly IEffectHandler _effectHandler;
        private readonly IDeviceUsbReader _deviceUsbReader;
        private readonly IDeviceHandler _deviceHandler;
        private readonly IDeviceResourceReader<BackgroundServiceMetadataDto> _deviceResourceAccessor;
        private readonly ILogger<DeviceConnectionHandler> _logger;
        private readonly ICommandChannelReader<DeviceStatusChangedEvent> _deviceCallbackChannel;

        /// <summary>
        /// Vendor id compared with every USB event in OnUsbDeviceChange, and passed by
        /// DisableUsbEventHandling when it raises a removal itself.
        /// </summary>
        private const string EvvezoVid = "1e7d";

        /// <summary>
        /// Thread that runs ChannelReaderLoop; it is created and started in Start.
        /// </summary>
        private Thread? _channelReaderThread;
        /// <summary>
        /// Cancelled by Stop; its token ends the channel reader and is also checked by every
        /// polling loop.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// One source shared by all polling loops, each of which reads this field on every pass.
        /// Cancelling the current source therefore ends every running poll, and each
        /// PollConnectionStatus call replaces it with a new one.
        /// </summary>
        private CancellationTokenSource _connectionStatusPollingCancellationTokenSource;
        private readonly IVendorSupportedPidProvider _pidProvider;
        /// <summary>
        /// Metadata of every known device, first filled in Start. Devices are looked up by PID or
        /// DonglePid, and most lookups use SingleOrDefault, which throws if two entries match one
        /// pid.
        /// </summary>
        private ConcurrentBag<GenericResourceResultContainer<BackgroundServiceMetadataDto>> _knownDevices;
        /// <summary>
        /// Taken when _knownDevices is replaced in UpdateDeviceMetadata or added to in
        /// GetMetadataForDevicePid.
        /// </summary>
        private object _knownDevicesLock = new object();
        private readonly ILightingConfigurator _lightingConfigurator;
        /// <summary>
        /// Taken around every change to the USB event exclusion list.
        /// </summary>
        private readonly object _usbEventExclusionLock = new object();
        /// <summary>
        /// Lets only one AddSupportedPid call run at a time in HandleNewUsbDevice.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Pids whose USB events OnUsbDeviceChange ignores; only the keys are used and the value is
        /// always 0.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> _devicesExcludedFromUsbEventHandling = new();


        /// <summary>
        /// Last known connection state per pid. Handlers act only on a change: a connect or battery
        /// report applies lighting only when the entry is missing or Disconnected, and a disconnect
        /// stops the effect only when it is missing or Connected.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConnectionStatus> _deviceConnectionCache = new();
        /// <summary>
        /// Stored once so that the same delegate is given to AddUsbWatcher and called by
        /// DisableUsbEventHandling.
        /// </summary>
        private readonly Func<(string vid, string pid), UsbDeviceChangeType, Task> _onUsbDeviceChanged;
        /// <summary>
        /// Pid to whether a connection poll was started for it; set in PollConnectionStatus and
        /// cleared on USB removal.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> _deviceConnectionDictionary = new();
        private readonly IAudioDeviceHandler _audioDeviceHandler;
        /// <summary>
        /// Used to broadcast connection, profile and DPI changes to all connected clients.
        /// </summary>
        private readonly IHubContext<DeviceStatusCallbackHub, IDeviceStatusCallbackHubClient> _callbackHub;

        /// <summary>
        /// Only stores the dependencies; no device is touched until Start runs.
        /// </summary>
        public DeviceConnectionHandler(
            IEffectHandler effectHandler,
            IDeviceUsbReader deviceUsbReader,
            IDeviceHandler deviceHandler,
            IDeviceResourceReader<BackgroundServiceMetadataDto> deviceResourceAccessor,
            ILogger<DeviceConnectionHandler> logger,
            ICommandChannelReader<DeviceStatusChangedEvent> deviceCallbackChannel,
            IVendorSupportedPidProvider pidProvider,
            ILightingConfigurator lightingConfigurator,
            IAudioDeviceHandler audioDevicehandler,
            IHubContext<DeviceStatusCallbackHub, IDeviceStatusCallbackHubClient> callbackHub
        )
        {
            _effectHandler = effectHandler;
            _deviceUsbReader = deviceUsbReader;
            _deviceHandler = deviceHandler;
            _deviceResourceAccessor = deviceResourceAccessor;
            _logger = logger;
            _deviceCallbackChannel = deviceCallbackChannel;
            _pidProvider = pidProvider;
            _lightingConfigurator = lightingConfigurator;
            _onUsbDeviceChanged = OnUsbDeviceChange;
            _audioDeviceHandler = audioDevicehandler;
            _callbackHub = callbackHub;
        }

        /// <summary>
        /// Non-Blocking method should be used in webservice startup
        /// </summary>
        public async Task Start()
        {
            // The plugged-in pids are turned into a list so the many Contains calls below do not
            // enumerate the provider's result again.
            var pluggedInPids = (await _pidProvider.GetSupportedPids()).ToList();
            var knownDevices = (await _deviceResourceAccessor.ReadKnownDeviceResources());
            // Replaces any earlier known set with a fresh read from the resource store.
            _knownDevices = new ConcurrentBag<GenericResourceResultContainer<BackgroundServiceMetadataDto>>(knownDevices);
            // A known device counts as plugged in when its PID or its DonglePid is in the list.
            // The query is deferred, so it is evaluated again each time it is enumerated below.
            var knownPluggedInDevices = _knownDevices.Where(x => pluggedInPids.Contains(x.Resource.PID) || pluggedInPids.Contains(x.Resource.DonglePid));
            foreach (var knownPluggedInDevice in knownPluggedInDevices)
            {
                // The result is discarded; the call creates the communication. It throws
                // ArgumentException when neither MainPid nor SecondaryPid is plugged in, which
                // ends Start early.
                _ = await GetFirmwareCommunicationForDevicePid(knownPluggedInDevice.Resource.MainPid);
            }

            // Plugged-in pids that belong to a known device as PID or DonglePid. For example, if a
            // device's PID is unplugged but its DonglePid is plugged in, only the DonglePid
            // appears here.
            var knownPluggedInPids = pluggedInPids.Intersect(
                    knownPluggedInDevices.Select(x => x.Resource.PID)
                        .Union(knownPluggedInDevices.Select(x => x.Resource.DonglePid))
                );
            // Wireless pids among them whose GetDeviceStatus is above 0; each query also creates
            // that device's communication if it was missing.
            var connectedDevices = await GetWirelessConnectedDevices(knownPluggedInPids);



            // TryAdd keeps any entry that is already present.
            connectedDevices.ForEach(x => _deviceConnectionCache.TryAdd(x, ConnectionStatus.Connected));
            // Wired pids need no connection check: they count as present because they are plugged
            // in. The union with the connected wireless pids is the set whose lighting setting is
            // applied.
            var devices = knownPluggedInPids.Where(x => !IsWirelessDevice(x));
            var connectedOrPluggedInDevices = connectedDevices.Union(devices);
            await TriggerAimoByDeviceSetting(
                connectedOrPluggedInDevices
            );

            // From here on, USB add and remove events reach OnUsbDeviceChange.
            _deviceUsbReader.AddUsbWatcher(_onUsbDeviceChanged, 5);
            _cancellationTokenSource = new CancellationTokenSource();
            // The reader loop gets the token of the source created just above, so Stop can end it.
            _channelReaderThread = new Thread(async () =>
            {
                await ChannelReaderLoop(_cancellationTokenSource.Token);

                return;
            });
            _channelReaderThread.Start();

            // Wireless pids that are plugged in but report a status of 0 or less; they get a
            // communication now, or a poll when polling is on.
            var disconnectedDevices = await GetWirelessDisconnectedDevices(knownPluggedInPids);
            foreach (var disconnectedDevice in disconnectedDevices)
            {
                // Single throws unless exactly one plugged-in known device has this pid as PID or
                // DonglePid.
                var m = knownPluggedInDevices.Single(x => x.Resource.PID == disconnectedDevice || x.Resource.DonglePid == disconnectedDevice);
                if (_useConnectionStatusPolling)
                {
                    _ = PollConnectionStatus(m.Resource.MainPid, m);
                }
                else
                {
                    _ = await GetFirmwareCommunicationForDevicePid(m.Resource.MainPid);
                }
            }

            // A headset is matched by its MainPid only. A headset present only through its
            // DonglePid is left out unless that pid equals its MainPid.
            foreach (var connectedOrPluggedInHeadsetMetadata in knownPluggedInDevices
                .Where(x => x.Resource.DeviceFamily == DeviceFamily.Headset && connectedOrPluggedInDevices.Contains(x.Resource.MainPid)))
            {
                var comm = await GetFirmwareCommunicationForDevicePid(
                    connectedOrPluggedInHeadsetMetadata.Resource.MainPid,
                    connectedOrPluggedInHeadsetMetadata
                );
                // Disables the encoder wheel on each headset; a false result is only logged and
                // Start goes on.
                var deviceSetMicMonitorEncoderDisabled = await comm.SetMicMonitorEncoder(false);
                if (!deviceSetMicMonitorEncoderDisabled)
                {
                    _logger.LogError("Failed to disable Encoder wheel for " + connectedOrPluggedInHeadsetMetadata.Resource.MainPid);
                }
            }
        }
        public void Stop()
        {
            // Ends the channel reader loop, and any polling loop at its next pass.
            _cancellationTokenSource.Cancel();
        }
        /// <summary>
        /// The order is stop effects, tear down, store the new metadata in place of the old, then
        /// rebuild communication from it. After that, Resume restarts the effect handler as a whole,
        /// not only this pid.
        /// </summary>
        public async Task UpdateDeviceMetadata(GenericResourceResultContainer<BackgroundServiceMetadataDto> newMetadata)
        {
            // The pid is taken from the new metadata, and the old entry is matched by PID only,
            // not by DonglePid.
            var pid = newMetadata.Resource.PID;

            await _effectHandler.Stop(pid);

            await UnInitializeDeviceCommunication(pid);

            // A new bag is built and swapped in, so an enumeration still running over the old bag
            // is not disturbed.
            lock (_knownDevicesLock)
            {
                _knownDevices = new ConcurrentBag<GenericResourceResultContainer<BackgroundServiceMetadataDto>>(
                    _knownDevices.Where(x => x.Resource.PID != pid).Append(newMetadata));
            }

            // InitializeDeviceCommunication reads the pid back from the updated bag, so the new
            // Dll and PathToPlatformDllRoot are used.
            await InitializeDeviceCommunication(pid);

            await _effectHandler.Resume();
        }

        /// <summary>
        /// Retrieves metadata for a device with the specified PID (Vendor ID + hid).
        /// If the device is not known, <see cref="IDeviceResourceReader{BackgroundServiceMetadataDto}.ReadKnownDeviceResources"/> will be called and all Resources will be re-evaluated.
        /// </summary>
        /// <param name="devicePid">4 character string consisting of the vendor id (4 chars) + hid</param>
        /// <returns>Metadata container with the required informations to create communication with the device</returns>
        /// <exception cref="ArgumentException">Device with passed pid is not known</exception>
        public async Task<GenericResourceResultContainer<BackgroundServiceMetadataDto>> GetMetadataForDevicePid(string devicePid)
        {
            _logger.LogInformation("GetMetadata for " + devicePid);
            // A pid matches a device by either its PID or its DonglePid.
            var metadata = _knownDevices.FirstOrDefault(x => x.Resource.PID == devicePid || x.Resource.DonglePid == devicePid);
            if (metadata == null)
            {
                // On a miss the whole store is read again, but only the matching entry is kept.
                var retrievedMetadataSet = await _deviceResourceAccessor.ReadKnownDeviceResources();
                var metadataOfRetrievedSet = retrievedMetadataSet.FirstOrDefault(x => x.Resource.PID == devicePid || x.Resource.DonglePid == devicePid);
                if (metadataOfRetrievedSet != null)
                {
                    lock (_knownDevicesLock)
                    {
                        if (retrievedMetadataSet.Any(x => x.Resource.PID == devicePid || x.Resource.DonglePid == devicePid))
                        {
                            // The entry is appended to the bag, so later lookups find it without
                            // reading the store.
                            _knownDevices.Add(metadataOfRetrievedSet);
                            metadata = metadataOfRetrievedSet;
                        }
                    }
                }
                else
                {
                    _logger.LogError("Device with pid " + devicePid + " is not known");
                    // Thrown only when the fresh read also has no device with this pid.
                    throw new ArgumentException("Device with pid " + devicePid + " is not known");
                }
            }

            return metadata;
        }
        public async Task<BackgroundServiceMetadataDto> GetDeviceMetadata(string devicePid)
        {
            var metadata = await GetMetadataForDevicePid(devicePid);
            return metadata.Resource;
        }

        public async Task<IFirmwareCommunication> GetFirmwareCommunicationForFirmwareVersionOnly(string pid, GenericResourceResultContainer<BackgroundServiceMetadataDto>? metadata = null)
        {
            // The key is the pid value with bit 0x8000 set, so this communication is stored apart
            // from the normal one keyed by Resource.PID. For example, a pid that converts to
            // 0x00A1 gets the key 0x80A1.
            var convertedPid = 0x8000 | PidConverter.PidStringToInt(pid);
            var plugedIn = await _pidProvider.GetSupportedPids();
            // The pid itself must be plugged in, and it is used as the device pid. Unlike
            // GetFirmwareCommunicationForDevicePid, there is no choice between MainPid and
            // SecondaryPid.
            if (!plugedIn.Contains(pid))
            {
                throw new ArgumentException("No device with pid " + pid + " connected");
            }

            if (metadata == null)
            {
                // Passed metadata is used as given; the bag is searched only when none is passed.
                metadata = _knownDevices.FirstOrDefault(x => x.Resource.PID == pid || x.Resource.DonglePid == pid);
            }

            var fwComm = await _deviceHandler.GetOrCreate(
                convertedPid,
                PidConverter.PidStringToInt(pid),
                metadata.PathToPlatformDllRoot,
                metadata.Resource.Dll, true
            );
            return fwComm;
        }
        /// <summary>
        /// Retrieves <see cref="IFirmwareCommunication"/> for the device with the specified PID (Vendor ID + hid).
        /// If the Firmware Communication instance does not exist, it is created.
        /// </summary>
        /// <param name="devicePid">4 character string consisting of the vendor id (4 chars) + hid</param>
        /// <param name="metadata">Optional, if passed, no search in the <see cref="_knownDevices"/> ConcurrentBag and database is being done.</param>
        /// <returns>Interface object to send commands to the <see cref="IFirmwareCommunication"/> </returns>
        /// <exception cref="ArgumentException">Device is not known by pid</exception>
        public async Task<IFirmwareCommunication> GetFirmwareCommunicationForDevicePid(string devicePid, GenericResourceResultContainer<BackgroundServiceMetadataDto>? metadata = null)
        {
            _logger.LogInformation("GetFirmwareCommunication for " + devicePid);
            if (metadata == null)
            {
                metadata = await GetMetadataForDevicePid(devicePid);
            }

            // MainPid is preferred over SecondaryPid. For example, if only a device's SecondaryPid
            // is plugged in, that pid is used to talk to the device.
            var plugedIn = await _pidProvider.GetSupportedPids();
            int pidToUse = 0;

            if (plugedIn.Contains(metadata.Resource.MainPid))
            {
                pidToUse = PidConverter.PidStringToInt(metadata.Resource.MainPid);
            }
            else if (plugedIn.Contains(metadata.Resource.SecondaryPid))
            {
                pidToUse = PidConverter.PidStringToInt(metadata.Resource.SecondaryPid);
            }
            else
            {
                _logger.LogError("pid " + devicePid + " not found in supported PIDs");
                throw new ArgumentException("pid " + devicePid + " not found in supported PIDs");
            }

            // The key is always Resource.PID, so asking by PID or by DonglePid returns the same
            // communication.
            var fwComm = await _deviceHandler.GetOrCreate(
                PidConverter.PidStringToInt(metadata.Resource.PID),
                pidToUse,
                metadata.PathToPlatformDllRoot,
                metadata.Resource.Dll, false
            );
            _logger.LogInformation($"Returning FirmwareCommunication with key {metadata.Resource.PID} and pid {pidToUse}");
            return fwComm;
        }

        public void ResetCommunicationActiveState()
        {
            // ConcurrentDictionary.Keys returns a snapshot, so removing entries inside the loop is
            // allowed.
            foreach (var d in _devicesExcludedFromUsbEventHandling.Keys)
            {
                ReenableUsbEventHandling(d);
            }
        }
        /// <summary>
        /// Deactivating raises a removal for the pid and then excludes it; activating only takes it
        /// off the exclusion list and raises no add event. The result is always true.
        /// </summary>
        public async Task<bool> ChangeCommunicationActiveState(string pid, bool activeState)
        {
            if (activeState)
            {
                ReenableUsbEventHandling(pid);
            }
            else
            {
                await DisableUsbEventHandling(pid);
            }
            return true;
        }

        private async Task<IAudioCommunication> GetAudioCommunication(string devicePid)
        {
            return await _audioDeviceHandler.GetOrCreate(devicePid);
        }

        private async Task ChannelReaderLoop(CancellationToken cancellationToken)
        {
            try
            {
                await ReadCommandsFromChannel(cancellationToken);
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                // Stop() ends the loop this way; it is not a failure.
            }
            catch (Exception e)
            {
                _logger.LogError(e, "IPC channel reader failed, thread will terminate.");
                // After logging, the exception is rethrown, so no further reports are read.
                throw;
            }
        }
        private async Task ReadCommandsFromChannel(CancellationToken cancellationToken)
        {
            // The outer wait resumes reading if ReadAllAsync ever completes before the channel
            // itself does. Cancellation makes these calls throw OperationCanceledException, which
            // ChannelReaderLoop takes as the end of the loop.
            while (await _deviceCallbackChannel.WaitToReadAsync(cancellationToken))
            {
                await foreach (var command in _deviceCallbackChannel.ReadAllAsync(cancellationToken))
                {
                    try
                    {
                        // Reports of any other ActionType are read and ignored.
                        if (command.ActionType == CallbackActionType.ConnectionStatus)
                        {
                            if (command.ConnectionStatus is ConnectionValue.Connected)
                            {
                                // The hub message is sent only after local handling succeeds; if
                                // handling throws, the catch below logs it and clients are not
                                // told.
                                await OnWirelessDeviceConnected(command.DevicePid);
                                await _callbackHub.Clients.All.SendConnectionStatusChange(new ConnectionStatusChangeSignalRMessage(command.DevicePid, ConnectionStatus.Connected));
                            }
                            else
                            {
                                // Any ConnectionStatus other than Connected is treated as a
                                // disconnect.
                                await OnWirelessDeviceDisconnected(command.DevicePid);
                                await _callbackHub.Clients.All.SendConnectionStatusChange(new ConnectionStatusChangeSignalRMessage(command.DevicePid, ConnectionStatus.Disconnected));
                            }
                        }
                        else if (command.ActionType == CallbackActionType.BatteryStatus)
                        {
                            // A battery report from a pid that is unknown here or marked
                            // Disconnected counts as a reconnect. The pid is marked Connected and
                            // lighting is applied, but the communication is not rebuilt as it is
                            // in OnWirelessDeviceConnected.
                            if(!_deviceConnectionCache.TryGetValue(command.DevicePid, out var prevConnStatus) || prevConnStatus is ConnectionStatus.Disconnected)
                            {
                                _deviceConnectionCache[command.DevicePid] = ConnectionStatus.Connected;
                                await TriggerAimoByDeviceSetting(command.DevicePid);
                            }
                        }
                        else if (command.ActionType == CallbackActionType.ProfileChange)
                        {
                            _logger.LogInformation($"{command.DevicePid} has changed to Profile {command.ActiveProfile}");
                            // Profile changes reported by the device are always sent as hardware
                            // slot switches. Lighting is re-evaluated because the light configuration may
                            // depend on the profile.
                            await _callbackHub.Clients.All.SendProfileChange(new ProfileChangeSignalRMessage(command.DevicePid, profileId: null, profileSlot: command.ActiveProfile, isHardwareProfileSwitch: true));
                            await TriggerAimoByDeviceSetting(command.DevicePid);
                        }
                        else if (command.ActionType == CallbackActionType.DpiChange)
                        {
                            // The DPI change is forwarded only when the report carries a level.
                            if (command.DpiLevel != null)
                            {
                                await _callbackHub.Clients.All.SendDpiLevelChange(new DpiLevelChangeSignalRMessage(command.DevicePid, command.DpiLevel.Value));
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A report that fails to be handled is logged; the reports after it are still handled.
                        _logger.LogError(e, $"Handling the {command.ActionType} report of {command.DevicePid} failed.");
                    }
                }
            }
        }

        private async Task OnWirelessDeviceDisconnected(string pid)
        {
            _logger.LogInformation(pid + " has disconnected");
            // Acts only on a change, so repeated disconnect reports stop the effect once. The
            // communication is kept.
            if(!_deviceConnectionCache.TryGetValue(pid, out var prevConnStatus) || prevConnStatus is ConnectionStatus.Connected)
            {
                _deviceConnectionCache[pid] = ConnectionStatus.Disconnected;
                await TryStopAimo(pid);
            }

        }

        private async Task OnWirelessDeviceConnected(string pid)
        {
            if (!_useConnectionStatusPolling)
            {
                _logger.LogInformation(pid + " has connected");
                var metadata = await GetMetadataForDevicePid(pid);
                // The old communication is disposed before the new one is made, so the driver
                // talks to the device again after it reconnects. It is found by its key, Resource.PID.
                await _deviceHandler.RemoveAndDispose(PidConverter.PidStringToInt(metadata.Resource.PID));
                // Rebuilt for the reconnected pid; MainPid is preferred over SecondaryPid as that
                // method picks it.
                var fwComm = await GetFirmwareCommunicationForDevicePid(pid);
                // The audio communication is removed by MainPid and then created again for the
                // reported pid.
                await _audioDeviceHandler.Remove(PidConverter.PidStringToInt(metadata.Resource.MainPid));
                // Only PlatformNotSupportedException is caught here; any other failure propagates
                // to the caller, where the channel loop logs it.
                try { _ = await GetAudioCommunication(pid); }
                catch (PlatformNotSupportedException ex) { _logger.LogError(ex, "Audio of " + pid + " cannot be reached on this platform; it connects without it"); }
                if (!await fwComm.SetMicMonitorEncoder(false))
                {
                    _logger.LogError("Failed to disable Encoder wheel for " + pid);
                }
                // Lighting is applied only when the pid was unknown here or marked Disconnected.
                if (!_deviceConnectionCache.TryGetValue(pid, out var prevConnStatus) || prevConnStatus is ConnectionStatus.Disconnected)
                {
                    _deviceConnectionCache[pid] = ConnectionStatus.Connected;
                    await TriggerAimoByDeviceSetting(pid);
                }
            }
        }
        private async Task OnUsbDeviceChange((string vid, string pid) pidVidPair, UsbDeviceChangeType usbDeviceChangeType)
        {
            // Only the pid is deconstructed; the vid is read below through the tuple field.
            var (_, newPid) = pidVidPair;

            if (DeviceIsOnExclusionList(newPid))
            {
                _logger.LogInformation("Ignoring event for device " + pidVidPair + " on USB change exclusion list");
                return;
            }


            // Only events whose vendor id equals EvvezoVid are handled. The exclusion check runs
            // before the vendor check, so an excluded pid is ignored and logged whatever its
            // vendor.
            if (pidVidPair.vid != EvvezoVid)
            {
                return;
            }

            try
            {
                // Change types other than added and removed are ignored.
                switch (usbDeviceChangeType)
                {
                    case UsbDeviceChangeType.deviceRemoved:
                        _logger.LogInformation("USB Evvezo Device with pid " + newPid + " removed");
                        // The effect is stopped before the communication is removed or repointed.
                        await TryStopAimo(newPid);
                        await HandleUsbDeviceRemoval(newPid);
                        break;
                    case UsbDeviceChangeType.deviceAdded:
                        _logger.LogInformation("USB Evvezo Device with pid " + newPid + " plugged in");
                        await HandleNewUsbDevice(newPid);
                        break;
                }
            }
            catch (FileLoadException fle)
            {
                // Only a failure to load the device library is caught; other exceptions leave this
                // method.
                _logger.LogError(fle, "Error loading device DLL for " + newPid);
            }
        }
        private async Task HandleUsbDeviceRemoval(string pid)
        {
            // RemoveSupportedPid returns the pids still plugged in after the removal. Those are
            // used below to find a paired pid that is still present.
            var deviceConnectedDevicesBeforeRemove = await _pidProvider.RemoveSupportedPid(pid);

            // Null when the pid belongs to no known device; in that case only the polling state
            // below is touched.
            var catalogueDevice = _knownDevices.SingleOrDefault(x => x.Resource.PID == pid || x.Resource.DonglePid == pid);
            // For a wireless device, the MainPid entry is marked Disconnected if present,
            // otherwise the SecondaryPid entry. A later connect or battery report then counts as a
            // change and applies lighting again.
            if (catalogueDevice is not null && IsWirelessDevice(pid))
            {
                if (_deviceConnectionCache.ContainsKey(catalogueDevice.Resource.MainPid))
                {
                    _deviceConnectionCache[catalogueDevice.Resource.MainPid] = ConnectionStatus.Disconnected;
                }
                else if (_deviceConnectionCache.ContainsKey(catalogueDevice.Resource.SecondaryPid))
                {
                    _deviceConnectionCache[catalogueDevice.Resource.SecondaryPid] = ConnectionStatus.Disconnected;
                }
            }

            // Cancel Connection Status Polling
            if (_deviceConnectionDictionary.TryGetValue(pid, out var state) && state)
            {
                _connectionStatusPollingCancellationTokenSource.Cancel();
                _deviceConnectionDictionary[pid] = false;
            }

            // Remove or Update the middleware
            if (catalogueDevice is not null)
            {
                // SingleOrDefault throws if both PID and DonglePid are in the list.
                var secondDeviceStillConnected = deviceConnectedDevicesBeforeRemove.SingleOrDefault(x => x == catalogueDevice.Resource.PID || x == catalogueDevice.Resource.DonglePid);
                // The paired pid is still plugged in, so the communication keyed by PID is pointed
                // at that pid instead of being disposed. For example, when the dongle is pulled
                // while the cable with PID stays in, Update gets PID as both key and device pid.
                if (secondDeviceStillConnected != null)
                {
                    _logger.LogInformation("Device " + secondDeviceStillConnected + " which is assiciated with the removed device is still connected.");
                    await _deviceHandler.Update(
                        PidConverter.PidStringToInt(catalogueDevice.Resource.PID),
                        PidConverter.PidStringToInt(secondDeviceStillConnected),
                        catalogueDevice.PathToPlatformDllRoot,
                        catalogueDevice.Resource.Dll
                    );
                }
                else
                {
                    _logger.LogInformation("No assiciated devices are leftover");
                    // Nothing of the device is left, so the communication under PID is disposed;
                    // when that call returns false, the one under DonglePid is tried.
                    var isDevicePresentMain = (await _deviceHandler.RemoveAndDispose(PidConverter.PidStringToInt(catalogueDevice.Resource.PID)));
                    if (!isDevicePresentMain)
                    {
                        await _deviceHandler.RemoveAndDispose(PidConverter.PidStringToInt(catalogueDevice.Resource.DonglePid));
                    }
                }
            }
        }
        private async Task HandleNewUsbDevice(string pid)
        {
            // Taken before the add, so this list does not contain the new pid.
            var devicesPluiggedinBeforeHandlingNewDevice = await _pidProvider.GetSupportedPids();
            await _semaphore.WaitAsync();
            // False means the pid was already listed, and the event is not handled any further.
            var deviceWasAdded = await _pidProvider.AddSupportedPid(pid);
            _semaphore.Release();
            if (!deviceWasAdded)
            {
                _logger.LogInformation("device with pid " + pid + " already present - nothing to handle");
                return;
            }

            // Known devices that already had a pid plugged in before this event.
            var affectedDevices = _knownDevices.Where(x => devicesPluiggedinBeforeHandlingNewDevice.Contains(x.Resource.PID) || devicesPluiggedinBeforeHandlingNewDevice.Contains(x.Resource.DonglePid));
            // A match means the new pid is the second pid of a device that is already present,
            // such as its dongle arriving while its cable is in.
            var knownDevice = affectedDevices.SingleOrDefault(x => x.Resource.PID == pid || x.Resource.DonglePid == pid);
            if (knownDevice == null)
            {
                // The first pid of a device. A pid that belongs to no known device gets nothing
                // done.
                var newDevice = _knownDevices.SingleOrDefault(x => x.Resource.PID == pid || x.Resource.DonglePid == pid);
                if (newDevice is not null)
                {
                    if (IsWirelessDevice(pid))
                    {
                        if (_useConnectionStatusPolling)
                        {
                            _ = PollConnectionStatus(pid: pid, newDevice);
                        }
                        else
                        {
                            var comm = await GetFirmwareCommunicationForDevicePid(pid);
                            Console.WriteLine("Checking connection status");
                            int isConnected = await comm.GetDeviceStatus();
                            // As in IsWirelessConnected, a status above 0 counts as connected.
                            if (isConnected > 0)
                            {
                                // MainPid is passed, so it becomes the key in
                                // _deviceConnectionCache.
                                await OnWirelessDeviceConnected(newDevice.Resource.MainPid);
                            }
                            else
                            {
                                Console.WriteLine(pid + " Not connected"); 
                            }
                        }

                    }
                    else
                    {
                        // A wired device is present as soon as it is plugged in, so its lighting
                        // is applied at once.
                        await TriggerAimoByDeviceSetting(pid);
                    }

                }
            }
            else
            {
                // The communication is repointed only when the MainPid arrives; when the other pid
                // arrives, the existing communication keeps its pid.
                if (pid == knownDevice.Resource.MainPid)
                {
                    await _deviceHandler.Update(
                        PidConverter.PidStringToInt(knownDevice.Resource.PID),
                        PidConverter.PidStringToInt(pid),
                        knownDevice.PathToPlatformDllRoot,
                        knownDevice.Resource.Dll
                    );
                }
            }
        }

        private async Task PollConnectionStatus(string pid, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata)
        {
            // Does nothing unless polling is switched on.
            if (!_useConnectionStatusPolling) return;

            var comm = await GetFirmwareCommunicationForDevicePid(pid);
            _logger.LogInformation("attempting to poll connection status");
            _connectionStatusPollingCancellationTokenSource = new CancellationTokenSource();
            _deviceConnectionDictionary[pid] = true;
            // Runs without being awaited. Each pass disposes and recreates the communication, then
            // reads battery and status; failures are logged and retried after the one-second
            // delay. The loop ends when either token is cancelled or the device answers.
            _ = Task.Run(async () =>
            {
                while (!_cancellationTokenSource.IsCancellationRequested &&
                    !_connectionStatusPollingCancellationTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        await _deviceHandler.RemoveAndDispose(PidConverter.PidStringToInt(metadata.Resource.PID));
                        comm = await _deviceHandler.GetOrCreate(
                            PidConverter.PidStringToInt(metadata.Resource.PID),
                            PidConverter.PidStringToInt(pid),
                            metadata.PathToPlatformDllRoot,
                            metadata.Resource.Dll, false
                        );

                        var bat = await comm.GetBattery();
                        var conStat = await comm.GetDeviceStatus();

                        _logger.LogDebug($"read battery: {bat} | connsection status: {conStat}");

                        // A battery level or a status above 0 counts as connected; lighting is
                        // then applied and polling ends for this pid.
                        if (conStat > 0 || bat > 0)
                        {
                            _logger.LogInformation(pid + " is connected");
                            await TriggerAimoByDeviceSetting(pid);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Exception while creating / reading FirmwareCommunication for getting connection status");
                    }

                    await Task.Delay(1000);
                }
            });

        }
        private async Task InitializeDeviceCommunication(string pid)
        {
            // Only known pids get a communication; for an unknown pid nothing happens.
            var metadata = GetResourceContainerByPid(pid);
            if (metadata != null)
            {
                _ = await GetFirmwareCommunicationForDevicePid(pid);
            }
        }
        private async Task UnInitializeDeviceCommunication(string pid)
        {
            var metadata = GetResourceContainerByPid(pid);
            if (metadata == null)
            {
                _logger.LogError("Trying to Uninitialize " + pid + " but that device is not known currently");
                return;
            }

            // Disposed by the PID key, whichever pid was passed in.
            await _deviceHandler.RemoveAndDispose(PidConverter.PidStringToInt(metadata.Resource.PID));
        }
        private async Task TriggerAimoByDeviceSetting(string pid)
        {
            // Unlike GetMetadataForDevicePid, this lookup does not read the store again; an
            // unknown pid is only logged.
            var metadata = _knownDevices
                .SingleOrDefault(x => x.Resource.PID == pid || x.Resource.DonglePid == pid);

            if (metadata == null)
            {
                _logger.LogError("no metadata for " + pid + " could be found");
                return;
            }

            _logger.LogInformation("Start aimo for " + pid + " if it has it set in the Dll");
            try
            {
                // The given pid is used as the device pid as it is, without choosing between
                // MainPid and SecondaryPid.
                var fwComm = await _deviceHandler.GetOrCreate(
                    PidConverter.PidStringToInt(metadata.Resource.PID),
                    PidConverter.PidStringToInt(pid),
                    metadata.PathToPlatformDllRoot,
                    metadata.Resource.Dll, false
                );
                var lightConfig = await _lightingConfigurator.GetConfiguration(fwComm, metadata);

                // Without a configuration, nothing is started or stopped.
                if (lightConfig == DeviceLightConfiguration.NoConfig)
                {
                    _logger.LogError("No light config for " + pid + " found");
                    return;
                }

                // In Gaming mode the AimoEffect is started, and no effect configuration is
                // written.
                if (lightConfig.ConfiguredLightMode == LightConfigMode.Gaming)
                {
                    await _effectHandler.Start(new AimoEffect(), LightingDevice.FromMetadataContainer(metadata));
                    return;
                }
                else
                {
                    // In any other mode a running AimoEffect is stopped first, and then the custom
                    // effect type is written to the device.
                    await TryStopAimo(pid);
                }

                await _lightingConfigurator.ChangeEffectConfiguration(fwComm, pid, new LightEffectConfigurationChange(lightConfig.CustomLightSettings.EffectType), metadata);
            }
            catch (Exception ex)
            {
                // All failures inside the try are logged here, so callers that loop over several
                // pids go on with the next one.
                _logger.LogError(ex, $"Unable to change Aimo setting for device '{pid}'.");
            }
        }
        private async Task TriggerAimoByDeviceSetting(IEnumerable<string> pids)
        {
            // The pids are handled one after another, in order.
            foreach (var pid in pids)
            {
                await TriggerAimoByDeviceSetting(pid);
            }
        }

        private async Task TryStopAimo(string pid)
        {
            _logger.LogInformation("Trying to Stop Aimo");
            try
            {
                // Failures are logged and swallowed, so removal and disconnect handling go on
                // after a failed stop.
                await _effectHandler.Stop(pid);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Stopping Aimo for device '{pid}' failed.");
            }
        }

        private async Task<List<string>> GetWirelessConnectedDevices(IEnumerable<string> connectedDevices)
        {
            var wirelessConnectedDevices = new List<string>();
            foreach (var connectedDevicePid in connectedDevices)
            {
                if (IsWirelessDevice(connectedDevicePid))
                {
                    
                    // Queries the device itself; Start calls this method and
                    // GetWirelessDisconnectedDevices on the same pids, so each wireless pid is
                    // queried twice.
                    bool isConnected = await IsWirelessConnected(connectedDevicePid);
                    if (isConnected)
                    {
                        wirelessConnectedDevices.Add(connectedDevicePid);
                    }
                }
            }

            return wirelessConnectedDevices;
        }
        private async Task<List<string>> GetWirelessDisconnectedDevices(IEnumerable<string> connectedDevices)
        {
            var wirelessDisconnectedDevices = new List<string>();
            foreach (var connectedDevicePid in connectedDevices)
            {
                if (IsWirelessDevice(connectedDevicePid))
                {
                    bool isConnected = await IsWirelessConnected(connectedDevicePid);
                    if (!isConnected)
                    {
                        wirelessDisconnectedDevices.Add(connectedDevicePid);
                    }
                }
            }

            return wirelessDisconnectedDevices;
        }

        private async Task<bool> IsWirelessConnected(string pid)
        {
            // The pid is expected to be known, because its metadata is read without a null check.
            // Creating the communication here is a side effect that remains after the query.
            var metadata = GetResourceContainerByPid(pid);
            var comm = await _deviceHandler.GetOrCreate(
                PidConverter.PidStringToInt(metadata.Resource.PID),
                PidConverter.PidStringToInt(pid),
                metadata.PathToPlatformDllRoot,
                metadata.Resource.Dll,
            false);

            var status = await comm.GetDeviceStatus();
            // Any status above 0 counts as connected; 0 and negative values count as not
            // connected.
            var isConnected = status > 0;
            _logger.LogInformation($"Is {pid} connected? {isConnected}");
            return isConnected;
        }
        private bool IsWirelessDevice(string pid)
        {
            var metadata = GetResourceContainerByPid(pid);
            // Capabilities must contain "Wireless"; an unknown pid or missing Resource or
            // Capabilities yields null.
            var isWireless = metadata?.Resource?.Capabilities?.Contains("Wireless");
            if (isWireless is null)
            {
                // Unknown or incomplete metadata counts as wired.
                return false;
            }
            return isWireless.Value;
        }
        private GenericResourceResultContainer<BackgroundServiceMetadataDto>? GetResourceContainerByPid(string pid)
        {
            // Returns null when no device matches, and throws when more than one matches.
            return _knownDevices.SingleOrDefault(x => x.Resource.PID == pid || x.Resource.DonglePid == pid);
        }
        private bool DeviceIsOnExclusionList(string devicePid)
        {
            if (_devicesExcludedFromUsbEventHandling.ContainsKey(devicePid))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Disables Proper Aimo support by raising the event that is normally raised, when a device is disconnected.
        /// This will stop Aimo support and the device will be possible to interact with via USB HID.
        /// </summary>
        private async Task DisableUsbEventHandling(string pid)
        {
            _logger.LogInformation("Disabling USB Handling for " + pid);
            // The removal is raised before the pid is excluded, because OnUsbDeviceChange ignores
            // excluded pids; the other order would make the removal do nothing.
            await _onUsbDeviceChanged((EvvezoVid, pid), UsbDeviceChangeType.deviceRemoved);
            lock (_usbEventExclusionLock)
            {
                // GetOrAdd keeps a single entry when the same pid is disabled more than once.
                _devicesExcludedFromUsbEventHandling.GetOrAdd(pid, 0);
            }
        }
        /// <summary>
        /// Reenables normal USB Handling for a device after a temporary USB Handling disable
        /// </summary>
        private void ReenableUsbEventHandling(string pid)
        {
            _logger.LogInformation("Reenabling USB Handling for " + pid);
            lock (_usbEventExclusionLock)
            {
                // Removing a pid that is not on the list only logs a warning.
                var success = _devicesExcludedFromUsbEventHandling.TryRemove(pid, out _);
                if (!success)
                {
                    _logger.LogWarning("Device " + pid + " was not on the USB event exclusion list");
                }
            }
        }
    }
}
