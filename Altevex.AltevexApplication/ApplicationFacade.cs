/*
 * Serves a UI client with device data: the profile of connected devices, a per-device
 * configuration built from catalogue metadata and firmware reads, and per-family settings.
 * GetActiveProfile creates one cached AltevexProfile the first time it is called and refreshes its
 * device list on every call. GetDeviceConfiguration and the other queries then combine metadata
 * from the device state collections with reads through each device's firmware communication
 * object. Mouse settings go through GetSetting and InvokeSettingGetterMethod, keyboard assignments
 * through the key assignment configurator, one call per key and layer, and headset and lighting
 * through their own configurators. The cached profile is the only per-instance state shared
 * between calls, and only its creation is serialized by a lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using MediatR;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.Models;
using Altevex.AltevexApplication.DeviceConfig.Keyboard.Models;
using Altevex.AltevexApplication.DeviceConfig;
using Altevex.AltevexApplication.DeviceConfig.Lighting;
using Altevex.AltevexApplication.DeviceConfig.Microphone.Models;
using Altevex.AltevexApplication.ConfigureDevice.Profiles.Models;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models;
using Altevex.AltevexApplication.DeviceConfig.Keyboard;
using Altevex.SharedCore.Entities.MouseConfiguration.Configuration;
using Altevex.AltevexApplication.DeviceMetadata;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.AltevexApplication.DeviceMetadata.Models.Keyboard;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.AltevexApplication.Models;
using Altevex.AltevexApplication.DeviceConfig.Lighting.Models;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.AltevexApplication.DeviceConfig.Headset;
using Altevex.AltevexApplication.QueryDevices;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.SharedCore.Entities.MouseConfiguration;
using Altevex.SharedCore.Entities.DeviceState;
using Altevex.SharedCore.Entities.DeviceProfiles;
using ConnectionStatus = Altevex.SharedCore.Entities.DeviceState.ConnectionStatus;

namespace Altevex.AltevexApplication;

/// <summary>
///     Facade to encapsulate communication between the Altevex UI client and the altevex application library. This is the main
///     ViewModel. It also answers the stored configuration of each kind (IDeviceConfigurationProvider) from the same reads.
/// </summary>
public class ApplicationFacade : IAltevexApplication, IDeviceConfigurationProvider
{
    private readonly IDeviceCatalogueStorage _deviceCatalogue;
    private readonly IDeviceStateCollections _deviceStateCollections;
    private readonly IHeadsetConfigurator _headsetConfigurator;
    private readonly IKeyAssignmentConfigurator _keyAssignmentConfigurator;
    private readonly IKeyboardConfigurator _keyboardConfigurator;
    private readonly IMediator _mediator;

    /// <summary>
    /// Awaited once, during profile initialization, and only its ProfileName is copied into the
    /// cached profile.
    /// </summary>
    private readonly Func<Task<ConfigurationProfile>> _profileCfgSupplier;
    private readonly ILightingConfigurator _lightingConfigurator;
    private readonly ISoftwareFunctionsProvider _softwareFunctionsProvider;

    /// <summary>
    ///     Encapsulated 'AltevexProfile' instance. Not directly accessible but provides additional idempotency to the
    ///     ApplicationFacade.
    ///     This instance will be initialized with the initial profile data and will contain information about the devices
    ///     (which will be cached upon first successful invocation of this.GetActiveProfile())
    /// </summary>
    private AltevexProfile _altevexProfile;

    /// <summary>
    /// Serializes the null check and creation of _altevexProfile, so concurrent first calls build a
    /// single instance.
    /// </summary>
    private readonly object _profileInitializationLock = new();

    /// <summary>
    ///     Initializes the facade with the given dependencies
    /// </summary>
    /// <param name="mediator"></param>
    /// <param name="deviceCatalogue"></param>
    /// <param name="profileCfgSupplier"></param>
    /// <param name="softwareFunctionsProvider"></param>
    /// <param name="deviceStateCollections"></param>
    /// <param name="headsetConfigurator"></param>
    /// <param name="keyboardConfigurator"></param>
    /// <param name="keyAssignmentConfigurator"></param>
    /// <param name="lightingConfigurator"></param>
    public ApplicationFacade(IMediator mediator, IDeviceCatalogueStorage deviceCatalogue,
        Func<Task<ConfigurationProfile>> profileCfgSupplier,
        ISoftwareFunctionsProvider softwareFunctionsProvider, IDeviceStateCollections deviceStateCollections,
        IHeadsetConfigurator headsetConfigurator, IKeyboardConfigurator keyboardConfigurator,
        IKeyAssignmentConfigurator keyAssignmentConfigurator, ILightingConfigurator lightingConfigurator)
    {
        // Each dependency is stored as given, with no null check, so a missing one fails only when
        // first used.
        _mediator = mediator;
        _deviceCatalogue = deviceCatalogue;
        _profileCfgSupplier = profileCfgSupplier;
        _softwareFunctionsProvider = softwareFunctionsProvider;
        _headsetConfigurator = headsetConfigurator;
        _deviceStateCollections = deviceStateCollections;
        _keyboardConfigurator = keyboardConfigurator;
        _keyAssignmentConfigurator = keyAssignmentConfigurator;
        _lightingConfigurator = lightingConfigurator;
    }

    /// <summary>
    /// Returns the same cached instance on every call, refilling its ConfiguredDevices from the
    /// currently connected devices each time.
    /// </summary>
    public async Task<AltevexProfile> GetActiveProfile()
    {
        if (_altevexProfile == null)
        {
            await InitializeAltevexProfile();
        }

        try
        {
            var connectedDevices = await _deviceStateCollections.GetConnectedDevices();
            // The list is emptied and refilled in place rather than replaced, so callers already
            // holding the profile see the current devices.
            _altevexProfile.ConfiguredDevices.Clear();
            _altevexProfile.ConfiguredDevices.AddRange(connectedDevices);
        }
        catch (Exception e)
        {
            // A failed device read is reported through the mediator instead of being thrown, and
            // the device list is left empty rather than stale.
            await _mediator.Publish(new ErrorNotification("Error loading connected devices", e));
            _altevexProfile.ConfiguredDevices.Clear();
        }

        return _altevexProfile;
    }

    public async Task<DeviceConfiguration> GetDeviceConfiguration(Guid deviceId)
    {
        if (_altevexProfile == null)
        {
            // The device list comes only from GetActiveProfile, so without that call no device id
            // can be resolved.
            throw new InvalidOperationException(
                $"Altevex profile is not initialized, unknown device Id. Call '{nameof(GetActiveProfile)}' first.");
        }

        // SingleOrDefault throws if two configured devices share the id; an unknown id gives a
        // null result rather than an exception.
        var device = _altevexProfile.ConfiguredDevices.SingleOrDefault(x => x.Id == deviceId);
        if (device == null)
        {
            return null;
        }

        await _deviceStateCollections.GetCatalogueDevices();

        var deviceMetadata = _deviceStateCollections.GetDeviceMetadataByGuid(device.Id);

        // The awaits inside this initializer run one after another in written order: profile,
        // hardware profiles, firmware, then battery and connection.
        var deviceConfiguration = new DeviceConfiguration
        {
            DeviceId = device.Id,
            ProductId = device.DevicePid,
            Name = deviceMetadata.DisplayName,
            DeviceImages =
                new DeviceImages(deviceMetadata.DisplayDataPath.OriginalString,
                    deviceMetadata.DisplayData),
            Family = deviceMetadata.DeviceFamily,
            DeviceProfile = await GetDeviceProfile(deviceId, deviceMetadata),
            AvailableHardwareProfiles = await GetHardwareProfiles(deviceId),
            DeviceCapabilities = new DeviceCapabilityInformation(deviceMetadata.GenericCapabilities.ToList()),
            FirmwareInformation = await GetFirmwareInformation(deviceId),
            BatteryStatus = deviceMetadata.IsBatteryDevice
                ? await GetBatteryInformation(deviceId, deviceMetadata.DeviceFamily)
                : BatteryStatus.NoBattery,
            ConnectionStatus = deviceMetadata.IsBatteryDevice
                ? await GetDeviceConnectionStatus(deviceId)
                : ConnectionStatus.Connected
        };

        return deviceConfiguration;
    }

    /// <summary>
    /// A positive device status means connected; otherwise a positive battery reading still counts
    /// as connected. For example, status 0 with battery 40 gives Connected, and status 0 with
    /// battery 0 gives Disconnected. The initial Unknown is replaced on both paths.
    /// </summary>
    private async Task<ConnectionStatus> GetDeviceConnectionStatus(Guid deviceId)
    {
        ConnectionStatus cstatus = ConnectionStatus.Unknown;
        var pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
        var fwComm = await _deviceStateCollections.GetFirmwareCommunicationForPid(pid);

        if (await fwComm.GetDeviceStatus() > 0)
        {
            cstatus = ConnectionStatus.Connected;
        }
        else
        {
            cstatus = await fwComm.GetBattery() > 0 ? ConnectionStatus.Connected : ConnectionStatus.Disconnected;
        }

        return cstatus;
    }

    /// <summary>
    ///     The settings of the device's active profile: family settings, key assignments and lighting, read in
    ///     that order. A keyboard's key assignments of every layer are the ones read with its family settings.
    /// </summary>
    private async Task<DeviceProfile> GetDeviceProfile(Guid deviceId, StaticDeviceInformation deviceMetadata)
    {
        var deviceFamilySettings = await GetDeviceFamilySettings(deviceId, deviceMetadata.DeviceFamily);
        var keyAssignmentSettings = await GetKeyAssignmentSettings(deviceId, deviceMetadata);
        // Only a keyboard configuration with a non-null active configuration replaces the empty
        // layer dictionary; the device keys from GetKeyAssignmentSettings are kept.
        if (deviceFamilySettings is KeyboardConfiguration { Configuration: not null } keyboardConfiguration)
        {
            keyAssignmentSettings = new KeyAssignmentSettings(keyAssignmentSettings.DeviceKeys,
                keyboardConfiguration.Configuration.AssignmentLayers);
        }

        // Lighting is read after both family settings and key assignments.
        return new DeviceProfile(deviceFamilySettings, await _lightingConfigurator.GetConfiguration(deviceId),
            keyAssignmentSettings);
    }

    /// <summary>
    ///     The device's hardware profile slots (numbered from 0), with the slot the firmware reports as current marked
    ///     active; a device without hardware profiles reports no slots.
    /// </summary>
    private async Task<List<DeviceHardwareProfileReference>> GetHardwareProfiles(Guid deviceId)
    {
        // The firmware object is resolved here by device id; the other firmware reads first look
        // up the product id.
        var fwComm = await _deviceStateCollections.GetFwCommForDeviceId(deviceId);
        var currentProfile = await fwComm.GetCurrentProfile();
        var profileCount = await fwComm.GetProfileCount();
        // One reference per slot from 0 to count minus 1. For example, a count of 3 with current
        // profile 1 gives slots 0, 1 and 2, with only slot 1 active. A count of 0 gives an empty
        // list, and a negative count makes Enumerable.Range throw.
        return Enumerable.Range(0, profileCount)
            .Select(slot => new DeviceHardwareProfileReference(slot, slot == currentProfile)).ToList();
    }


    public async Task<AimoSceneModel> GetAimoConfiguration(Guid themeId)
    {
        return null;
    }

    public Task<DeviceProfileConfiguration> QueryDeviceProfiles(object deviceDescriptor)
    {
        throw new NotSupportedException();
    }

    public Task PersistDeviceProfile(object deviceProfile)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Always queries profile 0. The cast unboxes the getter's result, so T must match the boxed
    /// type: int for PollingRate and LiftOffDistance, DpiSetting for Dpi. A missing native library
    /// yields default(T), which is false, 0 or null.
    /// </summary>
    public async Task<T> GetSetting<T>(Guid deviceId, SettingType settingType)
    {
        const int profileNumber = 0;
        var pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);

        try
        {
            return (T)await InvokeSettingGetterMethod(pid, profileNumber, settingType);
        }
        catch (DllNotFoundException)
        {
            return default;
        }
    }

    /// <summary>
    /// Only Mouse, Keyboard and Headset are handled here; any other family, microphone included,
    /// throws NotSupportedException.
    /// </summary>
    public async Task<IDeviceSpecificConfiguration> GetDeviceFamilySettings(Guid deviceId, DeviceFamily family)
    {
        IDeviceSpecificConfiguration deviceSpecificConfiguration;
        switch (family)
        {
            case DeviceFamily.Mouse:
                deviceSpecificConfiguration = await GetMouseDeviceConfiguration(deviceId);
                break;
            case DeviceFamily.Keyboard:
                deviceSpecificConfiguration = await GetKeyboardDeviceConfiguration(deviceId);
                break;
            case DeviceFamily.Headset:
                deviceSpecificConfiguration = await _headsetConfigurator.GetConfiguration(deviceId);
                break;
            default:
                throw new NotSupportedException();
        }

        return deviceSpecificConfiguration;
    }

    /// <summary>
    /// Assembles the mouse settings from four firmware reads: angle snapping, polling rate, DPI and
    /// lift-off distance, in that order. Each GetSetting call resolves the product id and firmware
    /// object again.
    /// </summary>
    private async Task<IDeviceSpecificConfiguration> GetMouseDeviceConfiguration(Guid deviceId)
    {
        var mouseResource = _deviceStateCollections.GetDeviceMetadataByGuid(deviceId);
        var mouseCapabilities = mouseResource.DeviceCapabilities as StaticMouseInformation;

        // Missing mouse capabilities fall back to an empty polling rate list here and to
        // MouseCapabilities.Invalid below.
        var mouseConfiguration = new MouseConfiguration
        {
            AngleSnappingConfiguration = new AngleSnappingConfiguration(
                await GetSetting<bool>(deviceId, SettingType.AngleSnapping)),
            PollingRateConfiguration = new PollingRateConfiguration(
                await GetSetting<int>(deviceId, SettingType.PollingRate),
                mouseCapabilities.MouseCapabilities?.AvailablePollingrates ?? new int[] { }),
            SensorDpi = await GetSetting<DpiSetting>(deviceId, SettingType.Dpi),
            LiftOffDistance = new LiftOffDistanceConfiguration
            {
                Level = await GetSetting<int>(deviceId, SettingType.LiftOffDistance)
            }
        };

        mouseConfiguration.MouseInformation = new StaticMouseInformation
        {
            DeviceCapabilityInformation = mouseCapabilities.DeviceCapabilityInformation,
            MouseCapabilities = mouseCapabilities.MouseCapabilities ?? MouseCapabilities.Invalid
        };
        // These three settings are not read from firmware; each is always reported as inactive.
        mouseConfiguration.PowerSavingConfiguration = new MousePowerSavingConfiguration { Active = false };
        mouseConfiguration.AutomaticStandbyConfiguration = new MouseAutomaticStandbyConfiguration { Active = false };
        mouseConfiguration.ZeroDebounceConfiguration = new ZeroDebounceConfiguration { Active = false };

        return mouseConfiguration;
    }

    /// <summary>
    /// Reads every key's assignment on every available layer with one sequential configurator call
    /// each, so 3 layers of 100 keys make 300 awaits.
    /// </summary>
    public async Task<IDeviceSpecificConfiguration> GetKeyboardDeviceConfiguration(Guid deviceId)
    {
        var keyboardResource =
            _deviceStateCollections.GetDeviceMetadataByGuid(deviceId).DeviceCapabilities as
                StaticKeyboardInformation;

        // When the metadata is not keyboard information, the copied fields are null and FormFactor
        // falls back to Unknown.
        var staticKeyboardInformation = new StaticKeyboardInformation
        {
            FormFactor = keyboardResource?.FormFactor ?? FormFactor.Unknown,
            KeyboardLayout = keyboardResource?.KeyboardLayout,
            Layout = keyboardResource?.Layout,
            BaseLayerImage = keyboardResource?.BaseLayerImage,
            DeviceCapabilityInformation = keyboardResource?.DeviceCapabilityInformation
        };


        var assignmentLayer = new Dictionary<ButtonLayers, AssignmentLayer>();
        foreach (var layer in keyboardResource.AvailableLayers)
        {
            var keyAssignmentsForLayer = new Dictionary<int, IKeyAssignment>();
            foreach (var key in keyboardResource.KeyboardLayout.Keys)
            {
                // Dictionary.Add throws ArgumentException if the layout lists the same key id
                // twice.
                keyAssignmentsForLayer.Add(key.Id,
                    await _keyAssignmentConfigurator.GetKeyAssignmentConfiguration(deviceId, key.Id, layer));
            }

            assignmentLayer.Add(layer, new AssignmentLayer(keyAssignmentsForLayer));
        }


        var configuration = new ActiveKeyboardConfiguration(assignmentLayer);

        return new KeyboardConfiguration(staticKeyboardInformation, configuration);
    }


    /// <summary>
    ///     The static microphone information of the device's metadata; the firmware is not asked.
    /// </summary>
    public Task<IDeviceSpecificConfiguration> GetMicrophoneConfiguration(Guid deviceId)
    {
        // The as-cast yields null when the capabilities are not microphone information, and that
        // null is returned as the configuration's information.
        var microphoneResource =
            _deviceStateCollections.GetDeviceMetadataByGuid(deviceId).DeviceCapabilities as StaticMicrophoneInformation;

        return Task.FromResult<IDeviceSpecificConfiguration>(new MicrophoneConfiguration
        {
            MicrophoneInformation = microphoneResource
        });
    }

    /// <summary>
    /// Resolves the device's metadata and delegates to the private overload, so only the Windows
    /// layer assignment is filled in.
    /// </summary>
    public async Task<KeyAssignmentSettings> GetKeyAssignmentSettings(Guid deviceId)
    {
        return await GetKeyAssignmentSettings(deviceId, _deviceStateCollections.GetDeviceMetadataByGuid(deviceId));
    }

    public async Task<DeviceLightInformation> GetLightConfiguration(Guid deviceId)
    {
        return await _lightingConfigurator.GetConfiguration(deviceId);
    }

    /// <summary>
    /// Builds the same profile that GetDeviceConfiguration embeds, without requiring the cached
    /// active profile.
    /// </summary>
    public async Task<DeviceProfile> GetDeviceConfigurationProfile(Guid deviceId)
    {
        return await GetDeviceProfile(deviceId, _deviceStateCollections.GetDeviceMetadataByGuid(deviceId));
    }

    /// <summary>
    ///     Battery and connection as GetDeviceConfiguration reads them: from the firmware for a battery device, otherwise
    ///     no battery and connected.
    /// </summary>
    public async Task<HardwareDeviceState> GetDeviceState(Guid deviceId)
    {
        // Unlike GetDeviceConfiguration, this does not need GetActiveProfile first; the device is
        // resolved directly from the metadata.
        var deviceMetadata = _deviceStateCollections.GetDeviceMetadataByGuid(deviceId);
        return new HardwareDeviceState(
            deviceMetadata.IsBatteryDevice
                ? await GetBatteryInformation(deviceId, deviceMetadata.DeviceFamily)
                : BatteryStatus.NoBattery,
            deviceMetadata.IsBatteryDevice
                ? await GetDeviceConnectionStatus(deviceId)
                : ConnectionStatus.Connected);
    }


    /// <summary>
    /// A fresh random DeviceId is generated on each call, so two devices made from the same
    /// catalogue item get different ids.
    /// </summary>
    private static UsbDevice CreateUsbDevice(StaticDeviceInformation catalogueItem)
    {
        var device = new UsbDevice
        {
            DeviceId = Guid.NewGuid(),
            DevicePid = catalogueItem.DeviceIdentifier.ProductId,
            DeviceName = catalogueItem.DisplayName,
            DeviceAssetsUri = catalogueItem.DisplayDataPath,
            DeviceFamily = catalogueItem.DeviceFamily
        };
        return device;
    }


    public Task<Effect> GetCurrentLedColors(Guid deviceId)
    {
        throw new NotSupportedException();
    }


    /// <summary>
    /// Headsets report only the remaining capacity. Other families also set IsCharging from whether
    /// the cable is connected.
    /// </summary>
    private async Task<BatteryStatus> GetBatteryInformation(Guid deviceId, DeviceFamily family)
    {
        var pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
        var batteryStatus = BatteryStatus.Unknown;

        if (family == DeviceFamily.Headset)
        {
            var fwComm = await _deviceStateCollections.GetFirmwareCommunicationForPid(pid);
            batteryStatus.RemainingCapacity = await fwComm.GetBattery();
        }
        else
        {
            var fwComm = await _deviceStateCollections.GetFirmwareCommunicationForPid(pid);
            batteryStatus.RemainingCapacity = await fwComm.GetBattery();
            batteryStatus.IsCharging = await fwComm.IsCableConnected();
        }

        return batteryStatus;
    }

    /// <summary>
    /// Only the current version is read from the firmware; FirmwareState stays Unknown.
    /// </summary>
    private async Task<DeviceFirmwareInformation> GetFirmwareInformation(Guid deviceId)
    {
        var pid = await _deviceStateCollections.GetPidFromDeviceId(deviceId);

        var fwComm =
            await _deviceStateCollections.GetFirmwareCommunicationForPid(pid);
        var deviceFwInfo = new DeviceFirmwareInformation { FirmwareState = DeviceFirmwareState.Unknown };

        // The version is turned into text with ToString, whatever type the firmware call returns.
        deviceFwInfo.CurrentFirmwareVersion = (await fwComm.GetFirmwareVersion()).ToString();
        return deviceFwInfo;
    }

    /// <summary>
    ///     Retrieves the information about available device specific keys and the key assignments
    ///     for a given device from its persisted state via it's WDI.
    ///     <remarks>For keyboard devices only @ 29.12.2021</remarks>
    /// </summary>
    /// <param name="deviceId">The id of the device for which the key assignment configuration has to be retrieved</param>
    /// <param name="deviceResource">
    ///     The description of the device that is in question. Contains the available key assignments for
    ///     a device
    /// </param>
    /// <returns></returns>
    private async Task<KeyAssignmentSettings> GetKeyAssignmentSettings(Guid deviceId,
        StaticDeviceInformation deviceResource)
    {
        // Keyboards take their keys from the layout, and a keyboard whose capabilities are not
        // keyboard information gets no keys. Other families take id, name and connector points
        // from the main display data's button layers; missing display data gives an empty list.
        var deviceKeys = new List<DeviceKey>();
        if (deviceResource.DeviceFamily == DeviceFamily.Keyboard)
        {
            if (deviceResource.DeviceCapabilities is StaticKeyboardInformation keyboard)
            {
                deviceKeys = keyboard.KeyboardLayout.Keys.Select(key => new DeviceKey { Id = key.Id }).ToList();
            }
        }
        else
        {
            deviceKeys = deviceResource.MainDisplayData?.ButtonLayers?.Select(buttonLayer => new DeviceKey
            {
                Id = buttonLayer.Id,
                Name = buttonLayer.Name,
                ConnectorLinePoints = buttonLayer.ConnectorLinePoints
            })?.ToList() ?? new List<DeviceKey>();
        }

        foreach (var key in deviceKeys)
        {
            // One sequential configurator call per key, always for the Windows layer.
            var assignment = await _keyAssignmentConfigurator.GetKeyAssignmentConfiguration(deviceId, key.Id,
                ButtonLayers.Windows);
            key.KeyAssignment = assignment;
        }

        // Only the Windows layer assignment is read, onto the keys; the layers are listed by the caller for
        // keyboards.
        return new KeyAssignmentSettings(deviceKeys, new Dictionary<ButtonLayers, AssignmentLayer>());
    }

    private static bool IsEffectFirmwareCompatible(int pid, LightEffectType effectType)
    {
        return true;
    }

    /// <summary>
    ///     Initializes the internal 'AltevexProfile' instance the ApplicationFacade encapsulates. Containing the full
    ///     configuration the
    ///     which will also contain information about the devices (which will be cached upon first successful invocation of
    ///     'GetActiveProfile()')
    /// </summary>
    private async Task InitializeAltevexProfile()
    {
        // Only the creation of the AltevexProfile is guarded; the profile name is filled in after the
        // lock is released, so a concurrent caller can see the instance before ProfileName is set.
        lock (_profileInitializationLock)
        {
            if (_altevexProfile != null)
            {
                return;
            }

            _altevexProfile = new AltevexProfile();
        }

        // Runs outside the lock, so the supplier may be awaited while other callers already hold
        // the new instance.
        var profileConfiguration = await this._profileCfgSupplier();
        _altevexProfile.ProfileName = profileConfiguration.ProfileName;
    }


    /// <summary>
    ///     Invokes the correct method for receiving information on a requested setting
    /// </summary>
    /// <param name="pid">The product id of the device of which the setting is requested</param>
    /// <param name="profileNumber">The number of the profile to be queried. Non-profile devices will ignore this parameter</param>
    /// <param name="settingType">The type of setting requested</param>
    /// <returns></returns>
    private async Task<object> InvokeSettingGetterMethod(int pid, int profileNumber, SettingType settingType)
    {
        // The firmware object is resolved once per call, and the chosen getter is run against it.
        var fwComm = await _deviceStateCollections.GetFirmwareCommunicationForPid(pid);

        switch (settingType)
        {
            case SettingType.AngleSnapping:
                return await fwComm.GetAngleSnapping();
            case SettingType.PollingRate:
                return await fwComm.GetPollingRate();
            // The single-axis cases return a DpiSetting whose other axis holds five zeros; see
            // GetDpi.
            case SettingType.DpiX:
                return await GetDpi(DpiAxis.X, fwComm);
            case SettingType.DpiY:
                return await GetDpi(DpiAxis.Y, fwComm);
            case SettingType.Dpi:
                return await GetDpi(DpiAxis.Both, fwComm);
            // Undefined is answered without touching the firmware; the boxed -1 casts only to int
            // in GetSetting.
            case SettingType.Undefined:
                return -1;
            case SettingType.LiftOffDistance:
                return await fwComm.GetLod();
            default:
                // Any value not listed above throws InvalidEnumArgumentException.
                throw new InvalidEnumArgumentException();
        }
    }

    /// <summary>
    ///     Optimization for determining if the given key assignment type represents a shortcut
    /// </summary>
    /// <param name="keyAssignmentCode">the full key assignment code as a uint (4 bytes)</param>
    /// <returns></returns>
    private bool CodeRepresentsShortcut(uint keyAssignmentCode)
    {
        // Only the top byte of the 32-bit code is compared. For example, 0x06000041 shifted right
        // by 24 gives 6, which is true, and 0x05000041 gives 5, which is false.
        return keyAssignmentCode >> 24 == 6;
    }

    private bool CodeRepresentsSoftwareFunction(uint keyAssignmentCode)
    {
        // Same top-byte test with 11. For example, 0x0B000002 shifted right by 24 gives 11, which
        // is true.
        return keyAssignmentCode >> 24 == 11;
    }


    private async Task<DpiSetting> GetDpi(DpiAxis axis, IFirmwareCommunication fwComm)
    {
        // The five-element zero arrays are kept for any axis that is not read. For DpiAxis.X,
        // ValueY is therefore five zeros.
        int[] dpisX = new int[5];
        int[] dpisY = new int[5];

        switch (axis)
        {
            case DpiAxis.X:
                dpisX = await fwComm.GetXAxisDpiForAllLevels();
                break;
            case DpiAxis.Y:
                dpisY = await fwComm.GetYAxisDpiForAllLevels();
                break;
            case DpiAxis.Both:
                dpisX = await fwComm.GetXAxisDpiForAllLevels();
                dpisY = await fwComm.GetYAxisDpiForAllLevels();
                break;
            default:
                throw new InvalidEnumArgumentException("Axis invalid");
        }

        // The current level is read after the per-level values, as a separate firmware call.
        var currentDpiLevel = await fwComm.GetDpiLevel();
        return new DpiSetting
        {
            Level = new DpiLevelSetting { Value = currentDpiLevel },
            ValueX = dpisX.ToList(),
            ValueY = dpisY.ToList()
        };
    }

    /// <summary>
    /// Static, so one store is shared by every facade instance.
    /// </summary>
    private static Dictionary<Guid, IlluminationIntensity> IlluminationIntensityStore =
        new Dictionary<Guid, IlluminationIntensity>();
}
