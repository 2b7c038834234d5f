/*
 * Reads a device's installed firmware version through a firmware communication object chosen from
 * catalogue metadata. It also asks the CMS HTTP client for the newest firmware for a PID and wraps
 * the answer as AvailableDeviceFirmware.
 */
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.FirmwareUpdate.Models;
using Altevex.SharedCore.Abstractions;

namespace Altevex.AltevexApplication.FirmwareUpdate.Services
{
    public class FirmwareVersionProvider : IFirmwareVersionProvider
    {
        private readonly IDeviceStateCollections _deviceCollection;
        private readonly IDeviceCatalogueStorage _catalogueStorage;
        private readonly ICmsHttpClient _httpClient;

        public FirmwareVersionProvider(IDeviceStateCollections deviceCollection, IDeviceCatalogueStorage catalogueStorage, ICmsHttpClient httpClient)
        {
            _deviceCollection = deviceCollection;
            _catalogueStorage = catalogueStorage;
            _httpClient = httpClient;
        }
        public async Task<int> ReadCurrentDeviceFirmwareVersion(string devicePid)
        {

            // The entry matches on either ProductId or AssociatedProductId. If two entries match,
            // SingleOrDefault throws InvalidOperationException, which callers cannot tell apart
            // from the unknown-PID case below.
            var deviceInfo = (await _catalogueStorage.GetKnownDevicesMetadata()).SingleOrDefault(x => x.DeviceIdentifier.ProductId == devicePid || x.DeviceIdentifier.AssociatedProductId == devicePid);
            if (deviceInfo == null)
            {
                throw new System.InvalidOperationException("Device firmware version requested for a locally unknown PID '" + devicePid + "'. No metadata available.");
            }


            IFirmwareCommunication firmwareCommunication;
            // Battery devices queried by their ProductId or BootloaderProductId use the
            // version-only communication. Every other case, including a battery device found
            // through its AssociatedProductId, uses the regular per-PID communication.
            if ((devicePid == deviceInfo.DeviceIdentifier.ProductId || devicePid == deviceInfo.DeviceIdentifier.BootloaderProductId) && deviceInfo.IsBatteryDevice)
            {
                firmwareCommunication = await _deviceCollection.GetFirmwareCommunicationForFirmwareVersionOnly(devicePid);
            }
            else
            {
                firmwareCommunication = await _deviceCollection.GetFirmwareCommunicationForPid(devicePid);
            }

            return await firmwareCommunication.GetFirmwareVersion();

        }

        public async Task<AvailableDeviceFirmware> GetLatestAvailableFirmwareVersionForDevice(string devicePid, int currentVersion)
        {
            // A null response becomes the Unknown sentinel. Otherwise Severity becomes the update
            // type, and a non-null Location must be an absolute URI or the Uri constructor throws
            // UriFormatException.
            var latestFirmware = await _httpClient.GetDeviceFirmwareVersion(devicePid, currentVersion);

            var availableFirmware = latestFirmware == null ?
                AvailableDeviceFirmware.Unknown
                : new AvailableDeviceFirmware(devicePid, latestFirmware.VersionNr, latestFirmware.Severity, latestFirmware.Location != null ? new System.Uri(latestFirmware.Location, System.UriKind.Absolute) : null);
            
            return availableFirmware;
        }

      
    }
}
