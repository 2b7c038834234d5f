/*
 * Keeps an in-memory registry of catalogue device metadata and of connected USB devices, and hands
 * out firmware or audio communication objects for them. Catalogue entries come from mediator
 * metadata requests for the pids that the pid provider reports as supported. Each connected
 * UsbDevice is built from one catalogue entry and given a fresh Guid. Add and remove events from
 * the USB reader registered in the constructor update the provider's pid list, the device handler
 * and both lists, then publish mediator notifications, unless the pid is excluded. Lookups match a
 * pid against an entry's ProductId, AssociatedProductId and two bootloader pids, and the entry's
 * ProductId addresses the device handler.
 */
using System;
using Altevex.SharedCore.Abstractions;
using Altevex.AltevexApplication.Abstractions;
using MediatR;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceState;
using Altevex.AltevexApplication.CoreEvents;
using Altevex.AltevexApplication.DeviceMetadata;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.AltevexApplication.Models;

namespace Altevex.AltevexApplication.QueryDevices;

public class DeviceStateCollections : IDeviceStateCollections, IDeviceStateCollection
{
    /// <summary>
    /// Vendor id that a USB event must carry to be handled; OnUsbDeviceConnectionChanged compares
    /// it by exact, case-sensitive string equality.
    /// </summary>
    private const string EvvezoVendorId = "1e7d";

    private const string LordaTor = "10f5";

    /// <summary>
    /// Catalogue metadata entries, grown by GetCatalogueDevices and HandleNewUsbDevice and shrunk
    /// by HandleUsbDeviceRemoval; GetCatalogueDevices returns this list itself, so callers see
    /// later changes.
    /// </summary>
    private readonly List<StaticDeviceInformation> _catalogueDevices = new();

    /// <summary>
    /// Connected devices currently known; each gets its Guid at creation, so a device that is
    /// removed and plugged in again gets a new Guid.
    /// </summary>
    private readonly List<UsbDevice> _usbDevices = new();

    private readonly IDeviceInformationInterface _deviceInformation;
    private readonly IMediator _mediator;

    private readonly IDeviceHandler _deviceHandler;
    private readonly IAudioDeviceHandler _audioDeviceHandler;
    private readonly ILogger<DeviceStateCollections> _logger;

    private readonly IVendorSupportedPidProvider _pidProvider;

    /// <summary>
    /// Used as a concurrent set of pids whose USB events are ignored; the int values are never
    /// read.
    /// </summary>
    private readonly ConcurrentDictionary<string, int> _devicesExcludedFromUsbEventHandling = new();

    /// <summary>
    /// Held around the catalogue Add in HandleNewUsbDevice and the lookup in ReinitializeDevice.
    /// </summary>
    private object _catalogueLock = new();

    public DeviceStateCollections(IDeviceUsbReader deviceUsbReader,
        IDeviceInformationInterface deviceInformation,
        IMediator mediator,
        IDeviceHandler deviceHandler,
        IAudioDeviceHandler audioDeviceHandler,
        IVendorSupportedPidProvider pidProvider,
        ILogger<DeviceStateCollections> logger)
    {
        _deviceInformation = deviceInformation;
        _mediator = mediator;
        _deviceHandler = deviceHandler;
        _audioDeviceHandler = audioDeviceHandler;
        _pidProvider = pidProvider;
        _logger = logger;

        // The reader is not kept; it is only used to register this callback, which turns the
        // event's tuple into the (vendorId, vendorPid) pair that OnUsbDeviceConnectionChanged
        // expects.
        deviceUsbReader.AddUsbWatcher(async (usbDeviceId, changeType) =>
            await OnUsbDeviceConnectionChanged((usbDeviceId.vendorId, usbDeviceId.productId), changeType), 5);
    }

    public async Task<IEnumerable<StaticDeviceInformation>> GetCatalogueDevices()
    {
        // Passing null makes the private overload fetch the provider's supported pids and refresh
        // the catalogue before returning it.
        return await GetCatalogueDevices(null);
    }

    public StaticDeviceInformation GetDeviceMetadataByGuid(Guid deviceId)
    {
        // No device with this Guid gives UnknownDevice, while two devices with the same Guid make
        // SingleOrDefault throw.
        var devicePid = _usbDevices.SingleOrDefault(x => x.DeviceId == deviceId)?.DevicePid;
        if (devicePid == null)
        {
            return StaticDeviceInformation.UnknownDevice;
        }

        // The catalogue is matched on ProductId only, so a device whose DevicePid has no catalogue
        // entry also yields UnknownDevice.
        return _catalogueDevices?.SingleOrDefault(x => x.DeviceIdentifier.ProductId == devicePid) ??
               StaticDeviceInformation.UnknownDevice;
    }

    public async Task<IEnumerable<DeviceOverview>> GetConnectedDevices()
    {
        // GetUsbDevices may first add newly supported devices and publish a detection
        // notification.
        var usbDevices = await GetUsbDevices();
        var result = new List<DeviceOverview>();

        // Iterates a copy because _usbDevices is the live list, and USB callbacks can change it
        // during the awaits below.
        foreach (var usbDevice in usbDevices.ToList())
        {
            // Single throws unless exactly one catalogue entry has this ProductId, and it runs
            // outside the try, so the whole call fails rather than skipping the device.
            var deviceMetadata = _catalogueDevices.Single(c => usbDevice.DevicePid == c.DeviceIdentifier.ProductId);

            var batteryStatus = deviceMetadata.IsBatteryDevice
                ? await GetBatteryStatusForDevice(usbDevice)
                : BatteryStatus.NoBattery;

            var device = new DeviceOverview(usbDevice.DeviceId, usbDevice.DevicePid)
            {
                DeviceName = usbDevice.DeviceName,
                DeviceAssetsPath = usbDevice.DeviceAssetsUri,
                BatteryStatus = batteryStatus,
                DeviceFamily = usbDevice.DeviceFamily,
                DeviceDisplayData = deviceMetadata.DisplayData
            };

            // Devices matched to UnknownDevice are left out of the result. Others are included
            // only if InitializeUsbDevice succeeds; an initialization error is logged and drops
            // just that device.
            if (deviceMetadata != StaticDeviceInformation.UnknownDevice)
            {
                try
                {
                    await InitializeUsbDevice(usbDevice, deviceMetadata);
                    result.Add(device);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error initializing USB device, dependencies might be missing.");
                }
            }
        }

        return result;
    }

    private async Task InitializeUsbDevice(UsbDevice usbDevice, StaticDeviceInformation deviceMetadata)
    {
        // Audio-jack devices get an audio communication looked up by the USB device's own pid;
        // every other family needs a firmware communication.
        if (deviceMetadata.DeviceFamily != DeviceFamily.AudioJack)
        {
            // The primary ProductId is preferred, and the associated pid is used only when the
            // primary one is not in the supported list, e.g. a device seen only through its
            // dongle.
            var supportedPids = await _pidProvider.GetSupportedPids();
            if (supportedPids.Contains(deviceMetadata.DeviceIdentifier.ProductId))
            {
                await GetFirmwareCommunicationForPid(
                    UsbDevice.ConvertDevicePidToInteger(deviceMetadata.DeviceIdentifier.ProductId));
            }
            else if (supportedPids.Contains(deviceMetadata.DeviceIdentifier.AssociatedProductId))
            {
                await GetFirmwareCommunicationForPid(UsbDevice.ConvertDevicePidToInteger(
                    deviceMetadata.DeviceIdentifier.AssociatedProductId));
            }
            else
            {
                // Caught by GetConnectedDevices, which logs it and omits the device.
                throw new KeyNotFoundException(
                    $"No Pid for {deviceMetadata.DisplayName} is currently connected");
            }
        }
        else
        {
            await GetAudioCommForPid(UsbDevice.ConvertDevicePidToInteger(usbDevice.DevicePid));
        }
    }


    public async Task<IFirmwareCommunication?> GetFwCommForDeviceId(Guid deviceId)
    {
        // Throws KeyNotFoundException if the Guid is unknown or neither of its pids is supported.
        var pid = await GetPidFromDeviceId(deviceId);

        return await GetFirmwareCommunicationForPid(pid);
    }

    public async Task<int> GetPidFromDeviceId(Guid deviceId)
    {
        if (_usbDevices == null)
        {
            throw new InvalidOperationException("_usbDevices was not initialized");
        }

        try
        {
            // Single throws InvalidOperationException for zero or several matches, and the catch
            // below turns that into KeyNotFoundException.
            var device = _usbDevices.Single(x => x.DeviceId == deviceId);
            var supportedPids = await _pidProvider.GetSupportedPids();

            // DevicePid wins over DonglePid when both are supported.
            if (supportedPids.Contains(device.DevicePid))
            {
                return device.DevicePidAsInteger;
            }

            if (supportedPids.Contains(device.DonglePid))
            {
                return PidConverter.PidStringToInt(device.DonglePid);
            }

            // This KeyNotFoundException is not an InvalidOperationException, so it passes through
            // the catch unchanged.
            throw new KeyNotFoundException(
                $"No Pid for {deviceId} is currently connected");
        }
        catch (InvalidOperationException ex)
        {
            throw new KeyNotFoundException($"No device with id {deviceId} found in _usbDevices", ex);
        }
    }

    /// <summary>
    /// The pid GetPidFromDeviceId resolves for the device, as a lower-case four-digit hex string.
    /// </summary>
    public async Task<string> GetPidStringFromDeviceId(Guid deviceId)
    {
        return PidConverter.PidIntToString(await GetPidFromDeviceId(deviceId), true);
    }

    public Guid GetGuidFromDevicePid(string devicePid)
    {
        if (_usbDevices == null)
        {
            throw new InvalidOperationException("_usbDevices was not initialized");
        }

        try
        {
            // A pid matches either a device's own pid or its dongle pid. Bootloader pids are not
            // stored on UsbDevice and so never match here, and a pid shared by two devices also
            // ends in KeyNotFoundException.
            return _usbDevices.Single(x => x.DevicePid == devicePid || x.DonglePid == devicePid).DeviceId;
        }
        catch (InvalidOperationException ex)
        {
            throw new KeyNotFoundException($"No device with id {devicePid} found in _usbDevices", ex);
        }
    }

    /// <summary>
    /// This method is intended to be called when the device does not respond to an application level command and could be in firmware mode.
    /// This method can also be used when the firmware is in an unknown state. In this case please use GetFirmwareCommunicationForPid(int pid) instead.
    /// </summary>
    /// <param name="pid">  The firmware version to get the device manager for</param>
    /// <returns></returns>
    /// <exception cref="ArgumentException">The provided pid is not connected</exception>
    public async Task<IFirmwareCommunication?> GetFirmwareCommunicationForFirmwareVersionOnly(string pid)
    {
        // OR-ing 0x8000 sets the top bit of the 16-bit pid, e.g. 0x0123 becomes 0x8123; this value
        // is computed before the supported check below.
        var firmwarePid = 0x8000 | PidConverter.PidStringToInt(pid); // Create a firmware pid
        var supportedPids = await _pidProvider.GetSupportedPids();

        // The check uses the string exactly as given, while the catalogue search below ignores
        // case.
        if (!supportedPids.Contains(pid))
        {
            throw new ArgumentException($"No device with pid {pid} connected");
        }

        // First throws InvalidOperationException if no entry lists the pid in any of its four pid
        // fields.
        var metadata = _catalogueDevices.First(d =>
                           pid.Equals(d.DeviceIdentifier.ProductId, StringComparison.InvariantCultureIgnoreCase) ||
                           pid.Equals(d.DeviceIdentifier.AssociatedProductId,
                               StringComparison.InvariantCultureIgnoreCase) ||
                           pid.Equals(d.DeviceIdentifier.BootloaderProductId,
                               StringComparison.InvariantCultureIgnoreCase) ||
                           pid.Equals(d.DeviceIdentifier.AssociatedBootloaderProductId,
                               StringComparison.InvariantCultureIgnoreCase));

        // Unlike GetFirmwareCommunicationForPid, the first argument is the derived pid, the second
        // is the given pid, and the extra flag is set to true.
        return await _deviceHandler.GetOrCreate(firmwarePid, PidConverter.PidStringToInt(pid),
            metadata.HardwarePlatform.PlatformDllPath,
            metadata.HardwarePlatform.DeviceDllName, true);
    }

    public async Task<IFirmwareCommunication?> GetFirmwareCommunicationForPid(int pid)
    {
        var devicePid = PidConverter.PidIntToString(pid);
        // The pid serves only to find the catalogue entry, compared without regard to case against
        // all four pid fields. Whichever field it matches, the handler's first argument is the
        // entry's ProductId.
        var metadata = _catalogueDevices.First(d =>
            devicePid.Equals(d.DeviceIdentifier.ProductId, StringComparison.InvariantCultureIgnoreCase) ||
            devicePid.Equals(d.DeviceIdentifier.AssociatedProductId, StringComparison.InvariantCultureIgnoreCase) ||
            devicePid.Equals(d.DeviceIdentifier.BootloaderProductId, StringComparison.InvariantCultureIgnoreCase) ||
            devicePid.Equals(d.DeviceIdentifier.AssociatedBootloaderProductId,
                StringComparison.InvariantCultureIgnoreCase));

        var hwInfo = metadata.HardwarePlatform;
        // An entry without HardwarePlatform cannot back a firmware communication.
        if (hwInfo == null)
        {
            throw new ArgumentException($"No firmware communication found for the given pid {pid}");
        }

        var supportedPids = await _pidProvider.GetSupportedPids();
        int altPid = 0;
        // The associated pid takes precedence: if it or its bootloader pid is supported, altPid is
        // the associated pid even when the primary pid is also supported. Bootloader pids map to
        // their non-bootloader form, e.g. with only BootloaderProductId supported, altPid is
        // ProductId.
        if (supportedPids.Contains(metadata.DeviceIdentifier.AssociatedProductId) ||
            supportedPids.Contains(metadata.DeviceIdentifier.AssociatedBootloaderProductId))
        {
            altPid = UsbDevice.ConvertDevicePidToInteger(metadata.DeviceIdentifier.AssociatedProductId);
        }
        else if (supportedPids.Contains(metadata.DeviceIdentifier.ProductId) ||
                 supportedPids.Contains(metadata.DeviceIdentifier.BootloaderProductId))
        {
            altPid = UsbDevice.ConvertDevicePidToInteger(metadata.DeviceIdentifier.ProductId);
        }
        else
        {
            // Thrown when none of the entry's four pids is in the supported list.
            throw new ArgumentException($"The pid {devicePid} is not connected");
        }

        return await _deviceHandler.GetOrCreate(UsbDevice.ConvertDevicePidToInteger(metadata.DeviceIdentifier.ProductId),
            altPid, hwInfo.PlatformDllPath, hwInfo.DeviceDllName);
    }

    public async Task<IFirmwareCommunication?> GetFirmwareCommunicationForPid(string pid)
    {
        int devicePid = UsbDevice.ConvertDevicePidToInteger(pid);

        return await GetFirmwareCommunicationForPid(devicePid);
    }

    /// <summary>
    /// The pid string form of GetAudioCommForPid(int).
    /// </summary>
    public async Task<IAudioCommunication?> GetAudioCommForPid(string pid)
    {
        return await GetAudioCommForPid(UsbDevice.ConvertDevicePidToInteger(pid));
    }

    public async Task<IAudioCommunication?> GetAudioCommForPid(int pid)
    {
        // The int is formatted as four-digit lower-case hex, e.g. 255 becomes "00ff", and compared
        // without regard to case against ProductId and AssociatedProductId only, never bootloader
        // pids; First throws if nothing matches.
        var metadata = _catalogueDevices.First(d =>
            d.DeviceIdentifier.ProductId.Equals(pid.ToString("x4"), StringComparison.InvariantCultureIgnoreCase) ||
            d.DeviceIdentifier.AssociatedProductId.Equals(pid.ToString("x4"), StringComparison.InvariantCultureIgnoreCase));
        var hwInfo = metadata.HardwarePlatform;
        if (hwInfo == null)
        {
            throw new ArgumentException($"No firmware communication found for the given pid {pid}");
        }

        var supportedPids = await _pidProvider.GetSupportedPids();
        // This branch acts as a connection check: it throws when neither the entry's ProductId nor
        // its AssociatedProductId is supported.
        if (supportedPids.Contains(metadata.DeviceIdentifier.ProductId))
        {
            UsbDevice.ConvertDevicePidToInteger(metadata.DeviceIdentifier.ProductId);
        }
        else if (supportedPids.Contains(metadata.DeviceIdentifier.AssociatedProductId))
        {
            UsbDevice.ConvertDevicePidToInteger(metadata.DeviceIdentifier.AssociatedProductId);
        }
        else
        {
            throw new ArgumentException($"The pid {pid:x4} is not connected");
        }

        // The audio handler is given the pid that was passed in, not the catalogue entry's
        // ProductId.
        return await _audioDeviceHandler.GetOrCreate(PidConverter.PidIntToString(pid, true));
    }


    private async Task<IEnumerable<StaticDeviceInformation>?> GetCatalogueDevices(IEnumerable<string> pids)
    {
        // A null pid list means all pids the provider currently supports.
        var devicePidList = pids ?? await _pidProvider.GetSupportedPids();

        var newCatalogueDevices = await CheckForUpdatedDeviceAssets(devicePidList);

        foreach (var deviceMetadata in newCatalogueDevices)
        {
            // An entry is skipped if it shares either ProductId or a non-empty AssociatedProductId
            // with an existing entry. Two different devices with the same dongle pid therefore keep
            // only the first.
            if (!_catalogueDevices.Any(x =>
                    x.DeviceIdentifier.ProductId == deviceMetadata.DeviceIdentifier.ProductId ||
                    (!string.IsNullOrEmpty(deviceMetadata.DeviceIdentifier.AssociatedProductId) &&
                     x.DeviceIdentifier.AssociatedProductId == deviceMetadata.DeviceIdentifier.AssociatedProductId)))
            {
                _catalogueDevices.Add(deviceMetadata);
            }
        }

        // Returns the live field, not a snapshot.
        return _catalogueDevices;
    }

    private async Task<IEnumerable<UsbDevice>> GetUsbDevices()
    {
        var pids = await _pidProvider.GetSupportedPids();
        // With no supported pids the current list is returned without a metadata request or a
        // notification.
        if (pids == null || !pids.Any())
        {
            return _usbDevices;
        }

        // It is assumed that when the usb product id is known, the device is already in the DeviceStateCollections's _devices collection and can't be modified.
        var newDevices = pids?.Where(x => !_usbDevices.Any(y => x == y.DevicePid || x == y.DonglePid)).ToList();

        // Re-add the device from catalogue list if it exists
        if (newDevices.Count > 0)
        {
            // The catalogue is refreshed for all supported pids, not just the new ones, and
            // UsbDevices are built only for entries that list a new pid. A new pid with no
            // catalogue entry yields no device and counts as new again on the next call.
            var newUsbDevices = CreateUsbDevices(await GetCatalogueDevices(pids), newDevices);

            _usbDevices.AddRange(newUsbDevices);

            // The notification carries the union of the new devices' own and dongle pids, so a
            // shared pid appears once. It is published whenever new pids were found, even if no
            // device was built from them.
            var dongles = newUsbDevices.Select(x => x.DonglePid);
            var devices = newUsbDevices.Select(x => x.DevicePid);

            await _mediator.Publish(new ConnectedDevicesDetectedNotification(devices.Union(dongles)));
        }

        return _usbDevices;
    }

    /// <summary>
    ///  Getting device assets by sending a device metadata resources request
    /// </summary>
    /// <param name="devicePidList"></param>
    /// <returns></returns>
    private async Task<IEnumerable<StaticDeviceInformation>> CheckForUpdatedDeviceAssets(IEnumerable<string> devicePidList)
    {
        return await _mediator.Send(new DeviceMetadataResourcesRequest(devicePidList));
    }

    private static IEnumerable<UsbDevice> CreateUsbDevices(IEnumerable<StaticDeviceInformation> catalogueDevices,
        IEnumerable<string> devicePidList)
    {
        var usbDevices = new List<UsbDevice>();
        // Each catalogue entry yields at most one UsbDevice even when several of its pids are in
        // the list, e.g. a device and its dongle that are both new.
        foreach (var device in catalogueDevices
                     .Where(x => devicePidList.Contains(x.DeviceIdentifier.ProductId) ||
                                 devicePidList.Contains(x.DeviceIdentifier.AssociatedProductId) ||
                                 devicePidList.Contains(x.DeviceIdentifier.BootloaderProductId) ||
                                 devicePidList.Contains(x.DeviceIdentifier.AssociatedBootloaderProductId))
                     .Distinct())
        {
            if (device != null)
            {
                var usbDevice = CreateUsbDevice(device);
                usbDevices.Add(usbDevice);
            }
        }

        return usbDevices;
    }

    private static UsbDevice CreateUsbDevice(StaticDeviceInformation catalogueItem)
    {
        // Only ProductId and AssociatedProductId are copied, as DevicePid and DonglePid; the
        // bootloader pids are not kept on the UsbDevice.
        return new UsbDevice
        {
            DeviceId = Guid.NewGuid(),
            DevicePid = catalogueItem.DeviceIdentifier.ProductId,
            DonglePid = catalogueItem.DeviceIdentifier.AssociatedProductId,
            DeviceName = catalogueItem.DisplayName,
            DeviceAssetsUri = catalogueItem.DisplayDataPath,
            DeviceFamily = catalogueItem.DeviceFamily
        };
    }

    private async Task<BatteryStatus> GetBatteryStatusForDevice(UsbDevice usbDevice)
    {
        // Queried by the device's own pid, never its dongle pid.
        return await _deviceInformation.QueryDeviceBatteryStatus(usbDevice.DevicePid);
    }

    #region USB device monitoring

    private async Task OnUsbDeviceConnectionChanged((string vendorId, string vendorPid) deviceId,
        UsbDeviceChangeType usbDeviceChangeType)
    {
        // Events for other vendors and for excluded pids are dropped before any state changes.
        if (deviceId.vendorId != EvvezoVendorId)
        {
            // Filter by the known vendor ID.
            return;
        }

        if (DeviceIsOnExclusionList(deviceId.vendorPid))
        {
            _logger.LogInformation($"Ignoring event for device {deviceId} on USB change exclusion list");
            return;
        }

        _logger.LogInformation(
            $"USB device connection change: pid = {deviceId.vendorPid}, new state: {usbDeviceChangeType}");

        // Handling Usb change events for devices must be handled in high priority (synchronously), so that _devices are already updated when the event is published.
        switch (usbDeviceChangeType)
        {
            case UsbDeviceChangeType.Removed:
                await HandleUsbDeviceRemoval(deviceId.vendorPid);
                break;
            case UsbDeviceChangeType.Added:
                await HandleNewUsbDevice(deviceId.vendorPid);
                break;
            // None and Changed events change nothing.
            case UsbDeviceChangeType.None:
                break;
            case UsbDeviceChangeType.Changed:
                break;
        }
    }

    private async Task HandleUsbDeviceRemoval(string pid)
    {
        // Use this function to remove a pid from the _supportedPids instead to signify that the device is not connected to the hardware
        var updatedPids = await _pidProvider.RemoveSupportedPid(pid);
        // Only ProductId and AssociatedProductId are matched, so removing a bootloader pid leaves
        // the catalogue and handler untouched here; SingleOrDefault throws if two entries match.
        var catalogueDevice = _catalogueDevices.SingleOrDefault(x =>
            x.DeviceIdentifier.ProductId == pid || x.DeviceIdentifier.AssociatedProductId == pid);

        if (catalogueDevice != null)
        {
            // In case the device has a dongle, but is only paired with the mouse.
            var updatedPid = updatedPids.SingleOrDefault(x =>
                x == catalogueDevice.DeviceIdentifier.ProductId ||
                x == catalogueDevice.DeviceIdentifier.AssociatedProductId);

            if (updatedPid != null)
            {
                // E.g. with ProductId P and AssociatedProductId D: removing D while P remains
                // disposes the communication for P, and removing P while D remains updates P's
                // communication to use D as its alternate pid.
                if (updatedPid == catalogueDevice.DeviceIdentifier.ProductId)
                {
                    // Remove and dispose the FirmwareCommunication (Dongle)
                    await _deviceHandler.RemoveAndDispose(PidConverter.PidStringToInt(catalogueDevice.DeviceIdentifier.ProductId));
                }
                else
                {
                    // Update the FirmwareCommunication with the new PID and regenerate the mapping
                    await _deviceHandler.Update(
                        UsbDevice.ConvertDevicePidToInteger(catalogueDevice.DeviceIdentifier.ProductId),
                        UsbDevice.ConvertDevicePidToInteger(updatedPid),
                        catalogueDevice.HardwarePlatform.PlatformDllPath,
                        catalogueDevice.HardwarePlatform.DeviceDllName);
                }
            }
            else
            {
                // All the pids are removed, thus remove and dispose the FirmwareCommunication
                await _deviceHandler.RemoveAndDispose(PidConverter.PidStringToInt(catalogueDevice.DeviceIdentifier.ProductId));
            }

            // The catalogue entry is removed whichever branch ran, even when one of its pids is
            // still supported. Since the UsbDevice is also removed below, GetUsbDevices then
            // treats that remaining pid as new and fetches its metadata again.
            _catalogueDevices.Remove(catalogueDevice);
        }

        // The UsbDevice is matched by its own or dongle pid, and the notification carries only its
        // Guid and pid.
        var device = _usbDevices.SingleOrDefault(x => x.DevicePid == pid || x.DonglePid == pid);
        if (device != null)
        {
            _usbDevices.Remove(device);
            await _mediator.Publish(new ConnectedDeviceAddedNotification(new DeviceOverview(device.DeviceId, device.DevicePid)));
        }
    }

    private async Task HandleNewUsbDevice(string pid)
    {
        // Use this function to update the _supportedPids list with a new pid to let the Application know of the possibility of changes to the CommunicationDeviceWorker
        await _pidProvider.AddSupportedPid(pid);
        // The pid stays in the provider's list even if the metadata request below fails. Matching
        // covers all four pid fields, so a dongle or bootloader pid of a known entry takes the
        // update path; SingleOrDefault throws if several entries match.
        var metadata = GetMetadataByDevicePid(pid);

        // This is a known device but is in a different mode, create new FirmwareCommunication, DO NOT CREATE NEW DEVICE
        if (metadata != null)
        {
            // Get the device with the same DLL and different PID
            await _deviceHandler.Update(
                UsbDevice.ConvertDevicePidToInteger(metadata.DeviceIdentifier.ProductId),
                UsbDevice.ConvertDevicePidToInteger(pid),
                metadata.HardwarePlatform.PlatformDllPath,
                metadata.HardwarePlatform.DeviceDllName);

            // "Pristine" state, metadata are already cached and UI wouldn't change
            return;
        }

        // This is a new connected device, create new metadata from catalogue, create new FirmwareCommunication, create new device
        StaticDeviceInformation newDeviceMetadata;
        try
        {
            // A failure is reported through an ErrorNotification instead of being thrown back to
            // the USB reader.
            newDeviceMetadata = await _mediator.Send(new DeviceMetadataResourceRequest(pid));
        }
        catch (Exception ex)
        {
            await _mediator.Publish(
                new ErrorNotification("Error getting metadata for new USB device.", ex));
            return;
        }

        // The entry is added only if its ProductId is new, but a UsbDevice is created and
        // published either way.
        if (!_catalogueDevices.Any(x =>
                x.DeviceIdentifier.ProductId == newDeviceMetadata.DeviceIdentifier.ProductId))
        {
            lock (_catalogueLock)
            {
                _catalogueDevices.Add(newDeviceMetadata);
            }
        }

        var newDevice = CreateUsbDevice(newDeviceMetadata);
        _usbDevices.Add(newDevice);

        // Battery status is not queried here; the overview always reports NoBattery and carries no
        // device family or display data.
        var batteryStatus = BatteryStatus.NoBattery;
        var deviceOverview = new DeviceOverview(newDevice.DeviceId, newDeviceMetadata.DeviceIdentifier.ProductId)
        {
            DeviceName = newDevice.DeviceName,
            DeviceAssetsPath = newDeviceMetadata.DisplayDataPath,
            BatteryStatus = batteryStatus
        };

        await _mediator.Publish(new ConnectedDeviceAddedNotification(deviceOverview));
    }

    public async Task ReinitializeDevice(string pid)
    {
        // Make sure we reinitialize the firmware communication even when we didn't get the metadata yet
        StaticDeviceInformation metadata = null;
        // The loop has no delay, timeout or await, so it blocks the calling thread until an entry
        // with this pid as ProductId or AssociatedProductId appears; SingleOrDefault throws if two
        // entries match.
        while (metadata == null)
        {
            if (_catalogueDevices.Any())
            {
                // The lock pairs with the locked Add in HandleNewUsbDevice, the catalogue addition
                // a USB add event makes.
                lock (_catalogueLock)
                {
                    metadata = _catalogueDevices.SingleOrDefault(x =>
                        x.DeviceIdentifier.ProductId == pid || x.DeviceIdentifier.AssociatedProductId == pid);
                }
            }
        }

        // The catalogue ProductId is the primary pid, as elsewhere, and the given pid is the
        // alternate pid.
        await _deviceHandler.Update(UsbDevice.ConvertDevicePidToInteger(metadata.DeviceIdentifier.ProductId), UsbDevice.ConvertDevicePidToInteger(pid),
            metadata.HardwarePlatform.PlatformDllPath, metadata.HardwarePlatform.DeviceDllName);
    }
    #endregion

    #region USB change, catalogue exclusion handling

    private bool DeviceIsOnExclusionList(string devicePid)
    {
        // A direct hit returns before any catalogue lookup.
        if (_devicesExcludedFromUsbEventHandling.ContainsKey(devicePid))
        {
            return true;
        }

        var device = GetMetadataByDevicePid(devicePid);
        // A pid without a catalogue entry counts as excluded only when it is listed directly.
        if (device == null || device == StaticDeviceInformation.UnknownDevice)
        {
            return false;
        }

        // Excluding one mode of a device also excludes its other mode: a bootloader pid is checked
        // against its firmware pid, and a firmware pid against its bootloader pid. E.g. after
        // DisableUsbEventHandling(P), an event for BootloaderProductId B of the same entry maps B
        // to P and is ignored.
        if (devicePid == device.DeviceIdentifier.BootloaderProductId ||
            devicePid == device.DeviceIdentifier.AssociatedBootloaderProductId)
        {
            var firmwarePid = devicePid == device.DeviceIdentifier.BootloaderProductId
                ? device.DeviceIdentifier.ProductId
                : device.DeviceIdentifier.AssociatedProductId;
            return _devicesExcludedFromUsbEventHandling.ContainsKey(devicePid) ||
                   _devicesExcludedFromUsbEventHandling.ContainsKey(firmwarePid);
        }

        // A pid that is not the ProductId is treated as the associated pid, so it maps to
        // AssociatedBootloaderProductId.
        var bootloaderPid = devicePid == device.DeviceIdentifier.ProductId
            ? device.DeviceIdentifier.BootloaderProductId
            : device.DeviceIdentifier.AssociatedBootloaderProductId;
        return _devicesExcludedFromUsbEventHandling.ContainsKey(devicePid) ||
               _devicesExcludedFromUsbEventHandling.ContainsKey(bootloaderPid);
    }

    public void DisableUsbEventHandling(string pid)
    {
        // Adding a pid that is already listed changes nothing; there is no count, so one
        // ReenableUsbEventHandling call lifts any number of disables.
        _devicesExcludedFromUsbEventHandling.GetOrAdd(pid, 0);
    }

    public void ReenableUsbEventHandling(string pid)
    {
        // Re-enabling a pid that was not listed only logs a warning.
        if (!_devicesExcludedFromUsbEventHandling.TryRemove(pid, out _))
        {
            _logger.LogWarning("Device " + pid + " was not on the USB event exclusion list");
        }
    }

    public StaticDeviceInformation? GetMetadataByDevicePid(string devicePid)
    {
        // Comparison is case-sensitive over all four pid fields. The result is null when nothing
        // matches, and SingleOrDefault throws if more than one entry matches.
        return _catalogueDevices?.SingleOrDefault(x =>
            x.DeviceIdentifier.ProductId == devicePid || x.DeviceIdentifier.AssociatedProductId == devicePid ||
            x.DeviceIdentifier.BootloaderProductId == devicePid ||
            x.DeviceIdentifier.AssociatedBootloaderProductId == devicePid);
    }

    #endregion
}
