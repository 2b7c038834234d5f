/*
 * Answers single-PID and multi-PID metadata requests through MediatR. It reads the device
 * catalogue through the resource accessor, converts every catalogue entry into
 * StaticDeviceInformation and picks the first entry whose product, bootloader or associated IDs
 * match the PID. Each lookup, whether it matched or fell back to the unknown-device value, writes
 * a CheckForDeviceUpdateCommand to the command channel before returning. Conversion fans out into
 * helpers for display views, button and LED layers, light capabilities, the external driver and
 * family-specific capability objects. No state is kept between calls, so every lookup reads the
 * catalogue again.
 */
using MediatR;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.AltevexApplication.DeviceMetadata.Models.DeviceDisplay;
using Altevex.AltevexApplication.DeviceMetadata.Models.Serialization;
using Altevex.SharedCore.Messaging.Channels;
using Altevex.SharedCore.Entities.MouseConfiguration;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.DeviceMetadata
{
    /// <summary>
    /// Request for one PID; its handler returns a single StaticDeviceInformation, or the
    /// unknown-device value when nothing in the catalogue matches.
    /// </summary>
    public class DeviceMetadataResourceRequest : IRequest<StaticDeviceInformation>
    {
        public DeviceMetadataResourceRequest(string requestedPid)
        {
            RequestedPid = requestedPid;
        }

        public string RequestedPid { get; set; }
    }

    /// <summary>
    /// Request for several PIDs; the handler answers with one entry per PID, in the order the PIDs
    /// are given.
    /// </summary>
    public class DeviceMetadataResourcesRequest : IRequest<IEnumerable<StaticDeviceInformation>>
    {
        /// <summary>
        /// Settable so that a pipeline pre-processor can narrow the list before the handler runs,
        /// as the allow-list filter in this namespace does by intersecting it.
        /// </summary>
        public IEnumerable<string> RequestedPids { get; set; }

        public DeviceMetadataResourcesRequest(IEnumerable<string> requestedPids)
        {
            // A null list becomes empty, so the handler then returns an empty result instead of
            // failing on enumeration.
            RequestedPids = requestedPids ?? new List<string>();
        }
    }

    public class DeviceMetadataSource : IDeviceCatalogueStorage,
        IRequestHandler<DeviceMetadataResourcesRequest, IEnumerable<StaticDeviceInformation>>,
        IRequestHandler<DeviceMetadataResourceRequest, StaticDeviceInformation>
    {
        /// <summary>
        /// Source of the catalogue entries, read afresh by every lookup.
        /// </summary>
        private readonly IDeviceResourceAccessor _catalogueStorage;
        /// <summary>
        /// Receives one update-check command per lookup.
        /// </summary>
        private readonly ICommandChannelWriter<CheckForDeviceUpdateCommand> _commandChannel;

        public DeviceMetadataSource(IDeviceResourceAccessor catalogueStorage, ICommandChannelWriter<CheckForDeviceUpdateCommand> commandChannel)
        {
            _catalogueStorage = catalogueStorage;
            _commandChannel = commandChannel;
        }

        /// <summary>
        /// Handler for device resources requests that may contain multiple requested PIDs.
        /// </summary>
        public async Task<IEnumerable<StaticDeviceInformation>> Handle(DeviceMetadataResourcesRequest request, CancellationToken cancellationToken)
        {
            var tasks = new List<Task<StaticDeviceInformation>>();
            foreach (string requestedPid in request.RequestedPids)
            {
                // Lookups start without being awaited, so all PIDs run concurrently. Each one
                // reads the catalogue on its own and sends its own update-check command, and a PID
                // listed twice is looked up twice.
                tasks.Add(GetMetadataForDevice(requestedPid));
            }

            // Task.WhenAll keeps the input order, so result i belongs to the i-th requested PID;
            // if any lookup faults, the whole request faults.
            return await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Handler for single device resource requests.
        /// </summary>
        public async Task<StaticDeviceInformation> Handle(DeviceMetadataResourceRequest request, CancellationToken cancellationToken)
        {
            // The cancellation token is not passed on, so the lookup and its command write run to
            // completion.
            return await GetMetadataForDevice(request.RequestedPid);
        }

        public async Task<IEnumerable<StaticDeviceInformation>> GetKnownDevicesMetadata()
        {
            var metadataContainer = await _catalogueStorage.ReadDeviceResourceWithAssetsPath();
            // A null catalogue read yields an empty list rather than an error.
            if (metadataContainer == null)
            {
                return new List<StaticDeviceInformation>();
            }

            // Select is deferred: conversion runs when the caller enumerates the result, and again
            // on every later enumeration.
            return metadataContainer.Select(x => ConvertSourceToDeviceInformation(x)); 
        }

        /// <summary>
        /// Get metadata information for specified <paramref name="devicePid"/> from according device resource.
        /// </summary>
        /// <param name="devicePid"></param>
        /// <returns></returns>
        public async Task<StaticDeviceInformation> GetMetadataForDevice(string devicePid)
        {
            var allResources = await GetKnownDevicesMetadata();
            // The first match in catalogue order wins. The PID is compared case-insensitively
            // against four identifiers, so a request for a dongle PID returns the entry that lists
            // it as DonglePid, and "ABCD" matches "abcd".
            var deviceResource = allResources.FirstOrDefault(
                x =>
                string.Equals(x.DeviceIdentifier.ProductId, devicePid, StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(x.DeviceIdentifier.AssociatedProductId, devicePid, StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(x.DeviceIdentifier.BootloaderProductId, devicePid, StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(x.DeviceIdentifier.AssociatedBootloaderProductId, devicePid, StringComparison.InvariantCultureIgnoreCase))
                ?? StaticDeviceInformation.UnknownDevice;

            // The command carries the PID as requested, not the matched entry's ProductId, and is
            // written for unknown devices too. With the default token the write cannot be
            // cancelled from here, and the lookup waits for it before returning.
            await _commandChannel.WriteAsync(new CheckForDeviceUpdateCommand(devicePid, deviceResource), default(CancellationToken));

            return deviceResource;
        }

        /// <summary>
        /// Create <see cref="StaticDeviceInformation"/> from source device metadata.
        /// </summary>
        private static StaticDeviceInformation ConvertSourceToDeviceInformation(DeviceMetadataResultContainer metadataContainer)
        {
            var source = metadataContainer.Resource;

            // The object casts force a reference comparison, so only the shared sentinel instance
            // maps to the unknown device; an equal-looking copy is still converted.
            if ((object)source == (object)DeviceResourceDto.UnknownDevice)
            {
                return StaticDeviceInformation.UnknownDevice;
            }

            // The parse ignores case, so "mouse" yields Mouse; an unparsable family becomes
            // NoDevice for both the DeviceFamily and the capabilities fields.
            var isParsed = Enum.TryParse(source.DeviceFamily, true, out DeviceFamily parsedResult);
            // DisplayName falls back to a DeviceName built from the plain display string. Display
            // views are built only when the source has DisplayData, and image paths become
            // relative URIs under the container's images root.
            var staticDeviceInformation = new StaticDeviceInformation
            {
                DisplayName = source.DeviceName ?? new DeviceName(source.DisplayName, null),
                Version = source.Version,
                SupportedImageVersion = source.SupportedImageVersion,
                SupportedPlatformDllVersion = source.SupportedPlatformDllVersion,
                DeviceFamily = isParsed ? parsedResult : DeviceFamily.NoDevice,
                DeviceIdentifier = new DeviceIdentifier
                {
                    VendorId = source.VID,
                    ProductId = source.PID,
                    BootloaderVendorId = source.BootloaderVid,
                    BootloaderProductId = source.BootloaderPid,
                    AssociatedProductId = source.DonglePid,
                    AssociatedBootloaderProductId = source.DongleBootloaderPid,
                },
                HardwarePlatform = new HardwarePlatform
                {
                    PlatformDllPath = metadataContainer.PathToPlatformDllRoot,
                    DeviceDllName = source.Dll,
                },
                DisplayData = source.DisplayData == null ? null : CreateDisplayDataForDevice(parsedResult, source),
                DisplayDataPath = new Uri(metadataContainer.PathToDeviceImagesRoot, UriKind.Relative),
                LightCapabilities = CreateLightCapabilities(source.LightCapabilities),
                DeviceCapabilities = CreateDeviceCapabilities(isParsed ? parsedResult : DeviceFamily.NoDevice, source),
                ExternalDriver = CreateExternalDriver(source.ExternalDriver, source.ResourceLinks)
            };
            // Device-level capabilities are copied after construction into the GenericCapabilities
            // collection that the object provides.
            foreach (string capability in source.Capabilities)
            {
                staticDeviceInformation.GenericCapabilities.Add(capability);
            }

            return staticDeviceInformation;
        }

        /// <summary>
        /// Returns the NoDriver instance unless the DTO exists and the resource links hold an
        /// "externalDriver" entry. That entry's location becomes a relative URI, so callers compare
        /// against NoDriver rather than null.
        /// </summary>
        private static ExternalDriver CreateExternalDriver(ExternalDriverDto? externalDriverDto, Dictionary<string, ResourceLink> resourceLinks)
        {
            if (externalDriverDto == null || !resourceLinks.ContainsKey("externalDriver"))
            {
                return ExternalDriver.NoDriver; // Null object pattern
            }

            return new ExternalDriver
            {
                Vendor = externalDriverDto.Vendor,
                InternalVersion = externalDriverDto.InternalVersion,
                RequiredVendorVersion = externalDriverDto.RequiredVendorVersion,
                LastKnownLocation = new Uri(resourceLinks["externalDriver"].Location, UriKind.Relative),
            };
        }

        /// <summary>
        /// Null stays null; otherwise FirmwareEffects becomes AvailableEffects and the other three
        /// values are copied across unchanged.
        /// </summary>
        private static LightCapabilities? CreateLightCapabilities(LightCapabilitiesDto? lightCapabilitiesDto)
        {
            if (lightCapabilitiesDto != null)
            {
                LightCapabilities ledCapabilities = new LightCapabilities
                {
                    ColorSpace = lightCapabilitiesDto.ColorSpace,
                    MaxBrightnessValue = lightCapabilitiesDto.MaxBrightnessValue,
                    AvailableEffects = lightCapabilitiesDto.FirmwareEffects,
                    LightCanBeConfigured = lightCapabilitiesDto.LightCanBeConfigured,
                };
                return ledCapabilities;
            }

            return null;
        }

        /// <summary>
        /// Builds one DisplayData per entry of source.DisplayData, in source order.
        /// </summary>
        private static IEnumerable<DisplayData> CreateDisplayDataForDevice(DeviceFamily deviceFamily, DeviceResourceDto source)
        {
            // This runs only when DisplayData is present, and then a Main view is required;
            // without one the ArgumentException ends the conversion of the whole entry.
            if (source.MainDisplayData == null)
            {
                throw new ArgumentException($"DisplayData does not contain Main view");
            }

            var viewDisplayData = new List<DisplayData>();
            foreach (GenericDisplayData genericDisplayData in source.DisplayData)
            {
                // Mice get ButtonLayer objects with outline images, NoDevice gets no button
                // layers, and the other listed families get generic layers. Any other family value
                // throws NotSupportedException.
                IEnumerable<IDeviceDisplayLayer> buttonLayers = deviceFamily switch
                {
                    DeviceFamily.NoDevice => new List<IDeviceDisplayLayer>(),
                    DeviceFamily.Mouse => CreateMouseButtonLayers(genericDisplayData),
                    DeviceFamily.Keyboard => CreateGenericDisplayLayers(genericDisplayData.ButtonLayers),
                    DeviceFamily.Dongle => CreateGenericDisplayLayers(genericDisplayData.ButtonLayers),
                    DeviceFamily.Controller => CreateGenericDisplayLayers(genericDisplayData.ButtonLayers),
                    DeviceFamily.Headset => CreateGenericDisplayLayers(genericDisplayData.ButtonLayers),
                    _ => throw new System.NotSupportedException(),
                };

                // A missing height or width becomes 0, the monochrome layer fills
                // UnlitDeviceLayer, and LED layers are always generic whatever the family.
                viewDisplayData.Add(new DisplayData
                {
                    Identifier = genericDisplayData.Identifier,
                    BaseLayer = genericDisplayData.BaseLayer,
                    OnWheelLayer = genericDisplayData.OnWheelLayer,
                    KeyAssignmentLayer = genericDisplayData.KeyAssignmentLayer,
                    UnlitDeviceLayer = genericDisplayData.MonochromeDeviceLayer,
                    WireframeLayer = genericDisplayData.WireframeLayer,
                    Height = genericDisplayData.Height ?? 0,
                    Width = genericDisplayData.Width ?? 0,
                    ButtonLayers = buttonLayers,
                    SpriteSheet = genericDisplayData.SpriteSheet,
                    LedLayers = CreateGenericDisplayLayers(genericDisplayData.LedLayers),
                });
            }

            return viewDisplayData;
        }

        private static IEnumerable<IDeviceDisplayLayer> CreateMouseButtonLayers(GenericDisplayData genericDisplayData)
        {
            // Each button keeps its id, position and connector points. A missing "buttonOutline"
            // or "alternativeButtonOutline" key yields the default value rather than throwing. The
            // projection is lazy.
            return genericDisplayData.ButtonLayers.Select(x => new ButtonLayer(x.Id,
                x.Images.GetValueOrDefault("buttonOutline"),
                x.Images.GetValueOrDefault("alternativeButtonOutline"),
                x.PosX,
                x.PosY,
                x.ConnectorLinePoints));
        }

        /// <summary>
        /// Create generic display layers from DisplayAsset objects.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IEnumerable<IDeviceDisplayLayer> CreateGenericDisplayLayers(IEnumerable<DisplayLayerDto> source)
        {
            // Only the "name" image is used and any other image keys are ignored; the projection
            // is evaluated only when enumerated.
            return source.Select(x => new DisplayLayer(x.Id, x.Images.GetValueOrDefault("name"), x.PosX, x.PosY, x.ConnectorLinePoints));
        }

        /// <summary>
        /// Create instance specifing device-specific capability information based on device family.
        /// </summary>
        private static object CreateDeviceCapabilities(DeviceFamily deviceFamily, DeviceResourceDto? source)
        {
            // Returns object, so consumers must type-test the result. Mice yield
            // StaticMouseInformation, keyboards StaticKeyboardInformation and the other listed
            // families a bare object, while any other enum value throws.
            object staticDeviceInformation = deviceFamily switch
            {
                DeviceFamily.Mouse => CreateMouseStaticInformation(source),
                DeviceFamily.Keyboard => CreateKeyboardStaticInformation(source),
                DeviceFamily.Dongle => new object(),
                DeviceFamily.Controller => new object(),
                DeviceFamily.Headset => new object(),
                DeviceFamily.NoDevice => new object(),
                _ => throw new NotSupportedException($"Unsupported device family type '{deviceFamily}'."),
            };

            return staticDeviceInformation;
        }

        private static object CreateMouseStaticInformation(DeviceResourceDto source)
        {
            // Family capabilities come first, then device ones; the List keeps duplicates, so a
            // capability listed in both appears twice.
            var capabilities = new List<string>();
            capabilities.AddRange(source.DeviceFamilyCapabilities);
            capabilities.AddRange(source.Capabilities);

            // Absent mouse capabilities map to MouseCapabilities.Invalid instead of null.
            return new StaticMouseInformation
            {
                DeviceCapabilityInformation = new DeviceCapabilityInformation(capabilities),
                MouseCapabilities = source.MouseCapabilities != null ? new MouseCapabilities(source.MouseCapabilities) : MouseCapabilities.Invalid
            };
        }

        private static object CreateKeyboardStaticInformation(DeviceResourceDto source)
        {
            // A keyboard resource without a layout throws, which aborts the conversion of that
            // catalogue entry and the enumeration that triggered it.
            if (source.KeyboardLayout == null)
            {
                throw new InvalidOperationException("Keyboard Layout in DeviceResource was null");
            }

            var capabilities = new List<string>();
            capabilities.AddRange(source.DeviceFamilyCapabilities);
            capabilities.AddRange(source.Capabilities);

            // Layout and FormFactor are fixed to ANSI and FullSize whatever the resource says; the
            // base image comes from the main display view.
            return new StaticKeyboardInformation
            {
                Layout = "ANSI",
                FormFactor = FormFactor.FullSize,
                KeyboardLayout = source.KeyboardLayout,
                AvailableLayers = source.AvailableLayers,
                BaseLayerImage = source.MainDisplayData.BaseLayer,
                DeviceCapabilityInformation = new DeviceCapabilityInformation(capabilities)
            };
        }
    }
}
