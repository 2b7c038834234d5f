/*
 * Builds a fixed, in-memory set of five devices (mouse, mousepad, keyboard, headset, microphone)
 * and one lighting scene, and hands them out through static getters. The static constructor fills
 * two parallel lists: overviews first, then configurations that read back each overview's Id,
 * product id, name, asset path and display data by list index, so both lists must keep the same
 * order. Each configuration's profile is put together from per-family helpers for device settings,
 * lighting and key assignment, and the keyboard settings embed a generated TKL ISO key layout. All
 * asset locations sit under a folder in the user's local application data directory. Two internal
 * helpers also rename device keys in place by key id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Altevex.AltevexApplication.ConfigureDevice.Profiles.Models;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions;
using Altevex.AltevexApplication.DeviceConfig.Headset.Models;
using Altevex.AltevexApplication.DeviceConfig.Headset.Models.Configuration;
using Altevex.AltevexApplication.DeviceConfig.Keyboard.Models;
using Altevex.AltevexApplication.DeviceConfig.Lighting.Models;
using Altevex.AltevexApplication.DeviceConfig.Microphone.Models;
using Altevex.AltevexApplication.DeviceConfig.Models;
using Altevex.AltevexApplication.DeviceConfig.Mousepad.Models;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.AltevexApplication.DeviceMetadata.Models.DeviceDisplay;
using Altevex.AltevexApplication.DeviceMetadata.Models.Keyboard;
using Altevex.AltevexApplication.Models;
using Altevex.AltevexApplication.QueryDevices;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceConfiguration;
using Altevex.SharedCore.Entities.DeviceProfiles;
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Altevex.SharedCore.Entities.DeviceState;
using ConnectionStatus = Altevex.SharedCore.Entities.DeviceState.ConnectionStatus;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.SharedCore.Entities.MouseConfiguration;
using Altevex.SharedCore.Entities.MouseConfiguration.Configuration;
using Altevex.SharedCore.Entities.Serialization;
using MicrophoneConfiguration = Altevex.AltevexApplication.DeviceConfig.Microphone.Models.MicrophoneConfiguration;

namespace Altevex.WPF.WpfApplication.Mocks.Factories
{
    /// <summary>
    /// Static, so every consumer shares the one set of lists built in the static constructor; the
    /// private initializers are called only from there, so nothing in this class rebuilds them
    /// afterwards.
    /// </summary>
    internal static class DeviceMockFactory
    {
        #region DeviceASsetFiles

        /// <summary>
        /// Root of every asset path below. Static field initializers run in textual order before
        /// the static constructor body, so this must stay above _fullAimoImagePath: moved below it,
        /// that initializer would read null and Path.Combine would throw during type
        /// initialization. The field is not readonly, so a later assignment would change the
        /// per-device folders, which are recomputed on every read, but not the image path that was
        /// already fixed.
        /// </summary>
        private static string _assetsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Altevex", "Assets");

        /// <summary>
        /// Each per-device folder is a getter rather than a field, so the path is recombined from
        /// _assetsPath on every access; the overviews capture it once, as a Uri, when they are
        /// built.
        /// </summary>
        private static string _testMouseAssets => Path.Combine(_assetsPath, "Devices", "KONE_Device_Test");
        private static string _testKeyboardAssets => Path.Combine(_assetsPath, "Devices", "Vulcan_Device_Test");
        private static string _testHeadsetAssets => Path.Combine(_assetsPath, "Devices", "SYN_PRO_Device_Test");
        private static string _testMousepadAssets => Path.Combine(_assetsPath, "Devices", "PAD_Device_Test");
        private static string _testMicAssets => Path.Combine(_assetsPath, "Devices", "TORCH_Device_Test");

        /// <summary>
        /// Computed once during type initialization and shared by the standalone scene and the
        /// scene embedded in every device's lighting metadata. The forward slashes sit inside a
        /// single segment string, and Path.Combine keeps them as given.
        /// </summary>
        private static readonly string
            _fullAimoImagePath = Path.Combine(_assetsPath, "Aimo/Pictures/AIMO-ONE-Stage.png");

        #endregion

        /// <summary>
        /// Runs once, before the first access to any static member. If either initializer throws,
        /// the type stays unusable and later calls raise TypeInitializationException.
        /// </summary>
        static DeviceMockFactory()
        {
            // The device build calls MockDeviceLightConfiguration, which needs only the
            // already-initialized image path, and the scene step reads nothing the device step
            // sets, so neither step depends on the other's result.
            InitializeMockedDevices();
            InitializeMockedAimoScene();
        }

        #region Lists

        /// <summary>
        /// Filled in a fixed order: indices 0 to 4 are mouse, mousepad, keyboard, headset and
        /// microphone, and _mockedDeviceConfigurations reads this list by those indices.
        /// </summary>
        private static List<DeviceOverview> _mockedDeviceOverviews;
        /// <summary>
        /// Parallel to _mockedDeviceOverviews: entry n copies its identity from overview n.
        /// </summary>
        private static List<DeviceConfiguration> _mockedDeviceConfigurations;

        #endregion

        #region Aimo

        /// <summary>
        /// Separate from the scenes built inside MockDeviceLightConfiguration; each scene gets its
        /// own new Guid, so this scene and the per-device ones never share an Id.
        /// </summary>
        private static AimoSceneModel _mockedAimoScene;

        #endregion

        internal static AimoSceneModel GetAimoScene() => _mockedAimoScene;
        /// <summary>
        /// These getters return the stored instances, not copies. GetDeviceOverviews and
        /// GetDeviceConfigurations hand out the List itself typed as IEnumerable, so a change made
        /// to a device object through one caller is seen by every later caller.
        /// </summary>
        internal static IEnumerable<DeviceOverview> GetDeviceOverviews() => _mockedDeviceOverviews;
        internal static IEnumerable<DeviceConfiguration> GetDeviceConfigurations() => _mockedDeviceConfigurations;

        #region AimoScene

        /// <summary>
        /// Sets the scene returned by GetAimoScene. Its supported families are mouse and keyboard
        /// only, while the scenes built per device also list headset.
        /// </summary>
        private static void InitializeMockedAimoScene()
        {
            _mockedAimoScene = new AimoSceneModel()
            {
                ImageUri = new Uri(_fullAimoImagePath, UriKind.Absolute),
                Name = "Purpleness",
                Id = Guid.NewGuid(),
                SupportedDevices = new List<DeviceFamily>()
                {
                    DeviceFamily.Mouse,
                    DeviceFamily.Keyboard
                }
            };
        }

        #endregion

        #region Devices

        /// <summary>
        /// Builds the overviews before the configurations; the order is required because every
        /// configuration indexes into _mockedDeviceOverviews.
        /// </summary>
        private static void InitializeMockedDevices()
        {
            // Each overview gets a new Guid on every process start, so device Ids differ between
            // runs; the second constructor argument is the product id that the matching
            // configuration copies into ProductId. LightSettings is null on all five entries.
            _mockedDeviceOverviews = new List<DeviceOverview>
            {
                //0
                new DeviceOverview(Guid.NewGuid(), "04da")
                {
                    // The configurations build their own BatteryStatus instead of reading this
                    // one, so the two can differ: the headset overview holds 52 and Charging while
                    // its configuration holds 86 and Discharging.
                    BatteryStatus = new BatteryStatus(55, BatteryState.Charging),
                    DeviceName = new DeviceName("KONE", "XP FAKE"),
                    DeviceNameStagePosition = "696,185,0,0",
                    DeviceAssetsPath = new Uri(_testMouseAssets, UriKind.Absolute),
                    LightSettings = null,
                    DeviceFamily = DeviceFamily.Mouse,
                    DeviceDisplayData = CreateMouseDisplayData()
                },
                //1
                new DeviceOverview(Guid.NewGuid(), "1c3a")
                {
                    BatteryStatus = new BatteryStatus(0, BatteryState.Wired),
                    DeviceName = new DeviceName("SENSE", "FAKE"),
                    DeviceNameStagePosition = "665,180,0,0",
                    DeviceAssetsPath = new Uri(_testMousepadAssets, UriKind.Absolute),
                    LightSettings = null,
                    DeviceFamily = DeviceFamily.Mousepad,
                    DeviceDisplayData = CreateMousepadDisplayData()
                },
                //2
                new DeviceOverview(Guid.NewGuid(), "1c3b")
                {
                    BatteryStatus = new BatteryStatus(0, BatteryState.Wired),
                    DeviceName = new DeviceName("VULCAN", "PRO FAKE"),
                    DeviceNameStagePosition = "734,172,0,0",
                    DeviceAssetsPath = new Uri(_testKeyboardAssets, UriKind.Absolute),
                    LightSettings = null,
                    DeviceFamily = DeviceFamily.Keyboard,
                    DeviceDisplayData = CreateKeyboardDisplayData()
                },
                //3
                new DeviceOverview(Guid.NewGuid(), "aaee")
                {
                    BatteryStatus = new BatteryStatus(52, BatteryState.Charging),
                    DeviceName = new DeviceName("SYN", "PRO FAKE"),
                    DeviceNameStagePosition = "702,190,0,0",
                    DeviceAssetsPath = new Uri(_testHeadsetAssets, UriKind.Absolute),
                    LightSettings = null,
                    DeviceFamily = DeviceFamily.Headset,
                    DeviceDisplayData = CreateHeadsetDisplayData()
                },
                //4
                new DeviceOverview(Guid.NewGuid(), "1c56")
                {
                    BatteryStatus = new BatteryStatus(0, BatteryState.Wired),
                    DeviceName = new DeviceName("TORCH", "FAKE"),
                    DeviceNameStagePosition = "625,205,0,0",
                    DeviceAssetsPath = new Uri(_testMicAssets, UriKind.Absolute),
                    LightSettings = null,
                    DeviceFamily = DeviceFamily.Microphone,
                    DeviceDisplayData = CreateMicrophoneDisplayData()
                }
            };

            // Every entry copies Id, product id, name and asset folder from the overview at the
            // same index, so reordering or inserting into one list without the other pairs a
            // device with the wrong family and images. DeviceImages receives the asset Uri's
            // OriginalString, the path exactly as it was combined. Key assignment comes from
            // MockKeyAssignmentSettings, which returns null for mousepad, headset and microphone.
            // Only the headset declares a capability, "SoftwareProfiles", and lists software
            // profiles, of which only the first passes true as its third argument. The microphone
            // type here is the application-layer one, chosen by the using alias.
            _mockedDeviceConfigurations = new List<DeviceConfiguration>
            {
                
                new DeviceConfiguration() //0
                {
                    // Reading index 0 is what ties this configuration to the mouse overview; the
                    // index has to agree with the Family set a few lines below.
                    DeviceId = _mockedDeviceOverviews[0].Id,
                    ProductId = _mockedDeviceOverviews[0].DevicePid,
                    Name = _mockedDeviceOverviews[0].DeviceName,
                    DeviceImages = new DeviceImages(_mockedDeviceOverviews[0].DeviceAssetsPath.OriginalString ,_mockedDeviceOverviews[0].DeviceDisplayData) ,
                    Family = DeviceFamily.Mouse,
                    BatteryStatus = new BatteryStatus(55, BatteryState.Charging),
                    ConnectionStatus = ConnectionStatus.Connected,
                    DeviceProfile = new DeviceProfile(CreateFakeMouseConfiguration(), MockDeviceLightConfiguration(), MockKeyAssignmentSettings(DeviceFamily.Mouse)),
                    FirmwareInformation = new DeviceFirmwareInformation
                    {
                        FirmwareState = DeviceFirmwareState.CurrentPackage,
                        CurrentFirmwareVersion = "0.43-beta2"
                    },
                    DeviceCapabilities = new DeviceCapabilityInformation(new List<string>())
                },
                new DeviceConfiguration() //1
                {
                    DeviceId = _mockedDeviceOverviews[1].Id,
                    BatteryStatus = new BatteryStatus(0, BatteryState.Wired),
                    ConnectionStatus = ConnectionStatus.Connected,
                    ProductId = _mockedDeviceOverviews[1].DevicePid,
                    Name = _mockedDeviceOverviews[1].DeviceName,
                    DeviceImages = new DeviceImages(_mockedDeviceOverviews[1].DeviceAssetsPath.OriginalString, _mockedDeviceOverviews[1].DeviceDisplayData),
                    Family = DeviceFamily.Mousepad,
                    DeviceProfile = new DeviceProfile(new MousepadConfiguration(null), MockDeviceLightConfiguration(), MockKeyAssignmentSettings(DeviceFamily.Mousepad)),
                    FirmwareInformation = new DeviceFirmwareInformation
                    {
                        FirmwareState = DeviceFirmwareState.CurrentPackage,
                        CurrentFirmwareVersion = "0.42-rev27"
                    },
                    DeviceCapabilities = new DeviceCapabilityInformation(new List<string>())
                },
                new DeviceConfiguration() //2
                {
                    DeviceId = _mockedDeviceOverviews[2].Id,
                    ProductId = _mockedDeviceOverviews[2].DevicePid,
                    Name = _mockedDeviceOverviews[2].DeviceName,
                    DeviceImages = new DeviceImages(_mockedDeviceOverviews[2].DeviceAssetsPath.OriginalString , _mockedDeviceOverviews[2].DeviceDisplayData),
                    Family = DeviceFamily.Keyboard,
                    DeviceProfile = new DeviceProfile(CreateKeyboardFamilySettings(), MockDeviceLightConfiguration(), MockKeyAssignmentSettings(DeviceFamily.Keyboard)),
                    BatteryStatus = new BatteryStatus(55, BatteryState.Charging),
                    ConnectionStatus = ConnectionStatus.Connected,
                    FirmwareInformation = new DeviceFirmwareInformation
                    {
                        FirmwareState = DeviceFirmwareState.CurrentPackage,
                        CurrentFirmwareVersion = "0.42-rev27"
                    },
                    DeviceCapabilities = new DeviceCapabilityInformation(new List<string>())
                },
                new DeviceConfiguration() //3
                {
                    DeviceId = _mockedDeviceOverviews[3].Id,
                    ProductId = _mockedDeviceOverviews[3].DevicePid,
                    Name = _mockedDeviceOverviews[3].DeviceName,
                    DeviceImages = new DeviceImages(_mockedDeviceOverviews[3].DeviceAssetsPath.OriginalString,_mockedDeviceOverviews[3].DeviceDisplayData),
                    Family = DeviceFamily.Headset,
                    ConnectionStatus = ConnectionStatus.Connected,
                    BatteryStatus = new BatteryStatus(86, BatteryState.Discharging),
                    FirmwareInformation = new DeviceFirmwareInformation
                    {
                        FirmwareState = DeviceFirmwareState.CurrentPackage,
                        CurrentFirmwareVersion = "0.42-rev27"
                    },
                    DeviceCapabilities = new DeviceCapabilityInformation(new List<string>() {"SoftwareProfiles"}),
                    DeviceProfile = new DeviceProfile(CreateHeadsetSettings(), MockDeviceLightConfiguration(), MockKeyAssignmentSettings(DeviceFamily.Headset)),
               
                    AvailableSoftwareProfiles = new List<DeviceProfileReference>
                    {
                        new DeviceProfileReference (Guid.NewGuid(), "DefaultPlaceholder", true),
                        new DeviceProfileReference (Guid.NewGuid(), "Music"),
                        new DeviceProfileReference (Guid.NewGuid(), "Work Profile")
                    }
                },
                new DeviceConfiguration() //4
                {
                    DeviceId = _mockedDeviceOverviews[4].Id,
                    BatteryStatus = new BatteryStatus(55, BatteryState.Charging),
                    ConnectionStatus = ConnectionStatus.Connected,
                    ProductId = _mockedDeviceOverviews[4].DevicePid,
                    Name = _mockedDeviceOverviews[4].DeviceName,
                    DeviceImages = new DeviceImages(_mockedDeviceOverviews[4].DeviceAssetsPath.OriginalString, _mockedDeviceOverviews[4].DeviceDisplayData),
                    Family = DeviceFamily.Microphone,
                    DeviceProfile = new DeviceProfile(new MicrophoneConfiguration() {MicrophoneInformation = new()}, MockDeviceLightConfiguration(), MockKeyAssignmentSettings(DeviceFamily.Microphone)),
                    FirmwareInformation = new DeviceFirmwareInformation
                    {
                        FirmwareState = DeviceFirmwareState.CurrentPackage,
                        CurrentFirmwareVersion = "0.42-rev27"
                    },
                    DeviceCapabilities = new DeviceCapabilityInformation(new List<string>())
                }
                
            };
        }

        /// <summary>
        /// Set default names on headset keymap keys.
        /// </summary>
        /// <param name="keyAssignmentSettings"></param>
        internal static void SetDeviceKeyNamesForHeadsetDevice(KeyAssignmentSettings keyAssignmentSettings)
        {
            // Guards both the settings and its key list: either being null makes the call a no-op
            // instead of throwing.
            if (keyAssignmentSettings is null || keyAssignmentSettings.DeviceKeys is null)
                return;

            // Keys are renamed in place, so the caller's settings object is changed and nothing is
            // returned; a key whose Id has no case keeps its current name.
            foreach (var deviceKey in keyAssignmentSettings.DeviceKeys)
            {
                switch (deviceKey.Id)
                {
                    // Only key 0 gets a headset name. MockKeyAssignmentSettings returns null for
                    // the headset family, and the guard above turns that into a no-op.
                    case 0:
                        deviceKey.Name = "Encoder Wheel";
                        break;
                }
            }
        }

        #region FakeDeviceConfigurations
        /// <summary>
        /// Builds one mouse profile whose capability list names six features; each of the six has a
        /// matching configuration set below, all of the on/off ones active.
        /// </summary>
        private static MouseConfiguration CreateFakeMouseConfiguration()
        {

            // Random.Next(0, 5) excludes its upper bound, so the DPI level is 0 to 4, one value
            // per entry of the five-entry ValueX and ValueY lists; a new Random is made per call,
            // so each type initialization can pick a different level. The two lists differ only in
            // their second entry, 600 against 700. The polling rate starts at 1000, which is one
            // of the four listed rates 125, 250, 500 and 1000.
            var mouseConfiguration = new MouseConfiguration()
            {
                MouseInformation = new StaticMouseInformation
                {
                    DeviceCapabilityInformation = new DeviceCapabilityInformation(
                        new List<string>
                        {
                            "AngleSnapping",
                            "PollingRate",
                            "Dpi",
                            "ZeroDebounce",
                            "AutomaticStandby",
                            "PowerSaving"
                        }
                    )
                },
                AngleSnappingConfiguration = new AngleSnappingConfiguration(true),
                PollingRateConfiguration = new PollingRateConfiguration(1000, new[] { 125, 250, 500, 1000 }),
                // This is set Dynamically to test handling of user scaling option.
                SensorDpi = new DpiSetting {Level = new DpiLevelSetting{Value = new Random().Next(0,5)},
                    ValueX = new List<int> { 400, 600, 800, 1000, 1200 },
                    ValueY = new List<int> { 400, 700, 800, 1000, 1200 }
                },
                ZeroDebounceConfiguration = new ZeroDebounceConfiguration { Active = true },
                AutomaticStandbyConfiguration = new MouseAutomaticStandbyConfiguration { Active = true },
                PowerSavingConfiguration = new MousePowerSavingConfiguration { Active = true }
            };
            return mouseConfiguration;
        }
        /// <summary>
        /// Builds the headset profile from a general configuration and an equalizer. Every optional
        /// audio feature starts inactive, while their levels are still preset, for instance dialog
        /// level 0.75 and noise gate 0.25; all shown levels lie between 0 and 1.
        /// </summary>
        private static HeadsetConfiguration CreateHeadsetSettings()
        {
            // The volume block leaves both mutes off, with input volume at 1 and output volume at
            // 0.73.
            var generalConfiguration = new GeneralHeadsetConfiguration
            {
                Audio3DConfiguration = new Audio3DConfiguration(false, Waves3DAudioPreset.Auto),
                GameSpatializerConfiguration = new GameSpatializerConfiguration {Active = false},
                ChannelMixConfiguration = new ChannelMixConfiguration {Level = 0.5},
                GameDialogLevelConfiguration = new GameDialogLevelConfiguration {Active = false, Level = 0.75},
                SuperHumanHearingConfiguration = new SuperHumanHearingConfiguration(false, 0.75, SuperHumanHearingPreset.Manual),
                NoiseGateThresholdConfiguration = new NoiseGateThresholdConfiguration {Active = false, Level = 0.25},
                VariableMicMonitoringConfiguration = new VariableMicMonitoringConfiguration(false, 0.5),
                AutomaticStandbyConfiguration = new AutomaticStandbyConfiguration {Active = false},
                PowerSavingConfiguration = new PowerSavingConfiguration {Active = false},
                VolumeConfiguration = new VolumeConfiguration
                {
                    InputMute = MuteState.Unmuted,
                    OutputMute = MuteState.Unmuted,
                    InputVolume = 1,
                    OutputVolume = 0.73,

                }
            };

            // The mixed literals, one of them 0.6, make C# infer the array as double[], so all ten
            // values reach FromDeviceConfigurationValues as doubles. The full namespace pins the
            // exact EqualizerConfiguration type used.
            var equalizerConfiguration = Altevex.SharedCore.Entities.DeviceProfiles.Audio.EqualizerConfiguration.FromDeviceConfigurationValues(new[]
                {
                    1, 12, 17, 0.6, -5, -8, 5, -12, -2, 0
                }, new SoundBoostConfiguration());

            return new HeadsetConfiguration(generalConfiguration, equalizerConfiguration);
            
        }

        /// <summary>
        /// Describes one display named Main for the microphone, 548 by 1100, with a single LED
        /// layer, id 0. No button layers are set, so this family has no button overlay data.
        /// </summary>
        private static IEnumerable<DisplayData> CreateMicrophoneDisplayData()
        {
           return new List<DisplayData>()
           {
                new DisplayData
                {
                    Identifier = "Main",
                    BaseLayer = "device",
                    Width = 548,
                    Height = 1100,
                    LedLayers = new List<IDeviceDisplayLayer>()
                    {
                        new DisplayLayer(id: 0, assetFile: "logo_light", positionX: 132, positionY: 396),
                    }
                }
            };
        }

        /// <summary>
        /// Wraps the generated ISO layout in static keyboard information and a configuration whose
        /// only declared capability, automatic standby, is active with its sensor, illumination and
        /// secondary-button options off and a timer of 0.
        /// </summary>
        private static KeyboardConfiguration CreateKeyboardFamilySettings()
        {


            // Layout is the string "ISO" and FormFactor the enum value TKL; both describe the same
            // key layout that MockTklIsoKeybardLayout returns.
            var staticKeyboardInformation = new StaticKeyboardInformation
            {
                FormFactor = FormFactor.TKL,
                Layout = "ISO",
                KeyboardLayout = MockTklIsoKeybardLayout(),
                DeviceCapabilityInformation =
                    new DeviceCapabilityInformation(new List<string> { "AutomaticStandby" })
            };


            var keyboardConfiguration = new KeyboardConfiguration(staticKeyboardInformation)
            {
                AutomaticStandbyConfiguration = new AutomaticStandbyConfiguration()
                {
                    Active = true,
                    SensorEnabled = false,
                    IlluminationEnabled = false,
                    SecButtonsEnabled = false,
                    StandbyTimer = 0
                },
            };
            return keyboardConfiguration;
        }

        /// <summary>
        /// Mouse display with six button layers, ids 0 to 5, and eighteen LED layers. The LED ids
        /// run 1 to 18 with each used once, but they are listed in right/left pairs rather than by
        /// id, so list position does not equal LED id.
        /// </summary>
        private static IEnumerable<DisplayData> CreateMouseDisplayData()
        {

            // Each button layer passes an empty string as its third argument. The left_1 and
            // left_2 layers sit below the left button at Y 113 and 153.
            var buttonLayers = new List<IDeviceDisplayLayer>
            {
                new ButtonLayer(0, "left_button", "", 47, 73),
                new ButtonLayer(1, "right_button", "", 177, 73),
                new ButtonLayer(2, "wheel_button", "", 138, 132),
                new ButtonLayer(3, "middle_x_button", "", 140, 254),
                new ButtonLayer(4, "left_1_button", "", 47, 113),
                new ButtonLayer(5, "left_2_button", "", 37, 153)
            };
            // Declared as List<DisplayLayer>, while other methods fill LedLayers with
            // List<IDeviceDisplayLayer>; the target-typed new(...) calls pass id, asset name, X
            // and Y positionally.
            var ledLayers = new List<DisplayLayer>()
            {
                //WheelLED
                new(18, "back_led", 4, 73),
                new(17, "wheel_led", 107, 132),
                //Main rock
                new(7, "up_right_4", 211, 288),
                new(8, "up_left_4", 60, 288),
                new(5, "up_right_3", 194, 246),
                new(6, "up_left_3", 56, 246),
                new(3, "up_right_2", 184, 213),
                new(4, "up_left_2", 58, 213),
                new(1, "up_right_1", 152, 196),
                new(2, "up_left_1", 69, 196),
                new(15, "down_right_4", 210, 288),
                new(16, "down_left_4", 48, 288),
                new(13, "down_right_3", 192, 269),
                new(14, "down_left_3", 44, 269),
                new(11, "down_right_2", 185, 255),
                new(12, "down_left_2", 53, 255),
                new(9, "down_right_1", 172, 219),
                new(10, "down_left_1", 51, 219)
            };

            // There can & should be multiple displays
            var deviceDisplayData = new List<DisplayData>()
            {
                new()
                {
                    // KeyAssignmentLayer reuses the base image name "device", whereas the keyboard
                    // names a separate key-cap layer.
                    Identifier = "Main",
                    BaseLayer = "device",
                    KeyAssignmentLayer = "device",
                    Width = 271,
                    Height = 520,
                    ButtonLayers = buttonLayers,
                    LedLayers = ledLayers
                }
            };
            return deviceDisplayData;
        }

        /// <summary>
        /// Keyboard display at 1192 by 440, two units wider than the 1190 by 440 KeyboardLayout
        /// that MockTklIsoKeybardLayout returns. Only fifteen LED layers exist: ids 0 to 11 share
        /// the 01-f_row asset along Y 6, and ids 12 to 14 begin the number row.
        /// </summary>
        private static IEnumerable<DisplayData> CreateKeyboardDisplayData()
        {
            var deviceDisplayData = new List<DisplayData>()
            {
                new DisplayData()
                {
                    // The first twelve layers step 63 apart, with larger jumps before ids 1, 5 and
                    // 9 (17 to 143, 332 to 426, 615 to 772), giving groups of one, four, four and
                    // three.
                    Identifier = "Main",
                    BaseLayer = "device-iso",
                    WireframeLayer = "device_body-gfx-iso",
                    KeyAssignmentLayer = "keycaps-de",
                    UnlitDeviceLayer = "device_monochrome-iso",
                    Width = 1192,
                    Height = 440,
                    LedLayers = new List<IDeviceDisplayLayer>
                    {
                        new DisplayLayer(id: 0,  assetFile: "01-f_row", positionX: 17, positionY: 6),
                        new DisplayLayer(id: 1,  assetFile: "01-f_row", positionX: 143, positionY: 6),
                        new DisplayLayer(id: 2,  assetFile: "01-f_row", positionX: 206, positionY: 6),
                        new DisplayLayer(id: 3,  assetFile: "01-f_row", positionX: 269, positionY: 6),
                        new DisplayLayer(id: 4,  assetFile: "01-f_row", positionX: 332, positionY: 6),
                        new DisplayLayer(id: 5,  assetFile: "01-f_row", positionX: 426, positionY: 6),
                        new DisplayLayer(id: 6,  assetFile: "01-f_row", positionX: 489, positionY: 6),
                        new DisplayLayer(id: 7,  assetFile: "01-f_row", positionX: 552, positionY: 6),
                        new DisplayLayer(id: 8,  assetFile: "01-f_row", positionX: 615, positionY: 6),
                        new DisplayLayer(id: 9,  assetFile: "01-f_row", positionX: 772, positionY: 6),
                        new DisplayLayer(id: 10, assetFile: "01-f_row", positionX: 835, positionY: 6),
                        new DisplayLayer(id: 11, assetFile: "01-f_row", positionX: 898, positionY: 6),

                        new DisplayLayer(id: 12, assetFile: "02-num_row-top",        positionX: 18,  positionY: 72),
                        new DisplayLayer(id: 13, assetFile: "03-num_row-top_wide",   positionX: 76,  positionY: 74),
                        new DisplayLayer(id: 14, assetFile: "02-num_row-top",        positionX: 143, positionY: 72),
                    }
                }
            };
            return deviceDisplayData;
        }


        /// <summary>
        /// Sets only a base layer name and a size; no LED or button layers are given for the
        /// mousepad.
        /// </summary>
        private static IEnumerable<DisplayData> CreateMousepadDisplayData()
        {
            var singleDisplay = new DisplayData()
            {
                Identifier = "Main",
                BaseLayer = "device", // Just a "dummy", still no image file here.
                Width = 400,
                Height = 311
            };
            var displayList = new List<DisplayData> {singleDisplay};
            return displayList;
        }

        /// <summary>
        /// Headset display adds a sprite sheet and an OnWheelLayer besides the base layer, and it
        /// is the only family here with either.
        /// </summary>
        private static IEnumerable<DisplayData> CreateHeadsetDisplayData()
        {

            // Thirty frames cut from one atlas image. Width and Height are 417 by 473, one more
            // than the largest frame (416 by 472). Frame widths grow from 182 to 416 as OffsetX
            // falls from 129 to 0. Frames 2 and 3 are identical, as are frames 25 and 26, and the
            // last four frames are identical, so playing the list in order holds the final pose.
            // Scale is a float literal.
            var sprite = new SpriteSheetData
            {
                Filename = "syn-pro-atlas",
                Width = 417,
                Height = 473,
                Scale = 0.38f,
                Frames = new List<SpriteFrame>
                {
                    new() {SourceX = 418, SourceY = 475, SourceWidth = 182, SourceHeight = 427, OffsetX = 129, OffsetY = 0},
                    new() {SourceX = 418, SourceY = 904, SourceWidth = 183, SourceHeight = 427, OffsetX = 130, OffsetY = 0},
                    new() {SourceX = 418, SourceY = 904, SourceWidth = 183, SourceHeight = 427, OffsetX = 130, OffsetY = 0},
                    new() {SourceX = 488, SourceY = 1333, SourceWidth = 185, SourceHeight = 427, OffsetX = 132, OffsetY = 0},
                    new() {SourceX = 1647, SourceY = 858, SourceWidth = 192, SourceHeight = 427, OffsetX = 131, OffsetY = 0},
                    new() {SourceX = 1841, SourceY = 844, SourceWidth = 202, SourceHeight = 427, OffsetX = 127, OffsetY = 0},
                    new() {SourceX = 1736, SourceY = 1287, SourceWidth = 212, SourceHeight = 427, OffsetX = 124, OffsetY = 0},
                    new() {SourceX = 251, SourceY = 1407, SourceWidth = 235, SourceHeight = 426, OffsetX = 115, OffsetY = 0},
                    new() {SourceX = 1, SourceY = 1407, SourceWidth = 248, SourceHeight = 426, OffsetX = 109, OffsetY = 0},
                    new() {SourceX = 602, SourceY = 468, SourceWidth = 272, SourceHeight = 425, OffsetX = 98, OffsetY = 0},
                    new() {SourceX = 603, SourceY = 895, SourceWidth = 296, SourceHeight = 425, OffsetX = 86, OffsetY = 0},
                    new() {SourceX = 675, SourceY = 1322, SourceWidth = 317, SourceHeight = 424, OffsetX = 75, OffsetY = 0},
                    new() {SourceX = 994, SourceY = 1294, SourceWidth = 336, SourceHeight = 423, OffsetX = 65, OffsetY = 0},
                    new() {SourceX = 901, SourceY = 870, SourceWidth = 352, SourceHeight = 422, OffsetX = 54, OffsetY = 0},
                    new() {SourceX = 1669, SourceY = 422, SourceWidth = 366, SourceHeight = 420, OffsetX = 44, OffsetY = 0},
                    new() {SourceX = 1664, SourceY = 1, SourceWidth = 376, SourceHeight = 419, OffsetX = 36, OffsetY = 1},
                    new() {SourceX = 876, SourceY = 450, SourceWidth = 383, SourceHeight = 418, OffsetX = 29, OffsetY = 1},
                    new() {SourceX = 1255, SourceY = 870, SourceWidth = 390, SourceHeight = 416, OffsetX = 22, OffsetY = 1},
                    new() {SourceX = 1332, SourceY = 1288, SourceWidth = 402, SourceHeight = 415, OffsetX = 14, OffsetY = 1},
                    new() {SourceX = 1261, SourceY = 439, SourceWidth = 406, SourceHeight = 417, OffsetX = 11, OffsetY = 1},
                    new() {SourceX = 1251, SourceY = 1, SourceWidth = 411, SourceHeight = 436, OffsetX = 6, OffsetY = 1},
                    new() {SourceX = 836, SourceY = 1, SourceWidth = 413, SourceHeight = 447, OffsetX = 4, OffsetY = 1},
                    new() {SourceX = 1, SourceY = 948, SourceWidth = 415, SourceHeight = 457, OffsetX = 2, OffsetY = 1},
                    new() {SourceX = 419, SourceY = 1, SourceWidth = 415, SourceHeight = 465, OffsetX = 1, OffsetY = 1},
                    new() {SourceX = 1, SourceY = 475, SourceWidth = 415, SourceHeight = 471, OffsetX = 1, OffsetY = 1},
                    new() {SourceX = 1, SourceY = 475, SourceWidth = 415, SourceHeight = 471, OffsetX = 1, OffsetY = 1},
                    new() {SourceX = 1, SourceY = 1, SourceWidth = 416, SourceHeight = 472, OffsetX = 0, OffsetY = 1},
                    new() {SourceX = 1, SourceY = 1, SourceWidth = 416, SourceHeight = 472, OffsetX = 0, OffsetY = 1},
                    new() {SourceX = 1, SourceY = 1, SourceWidth = 416, SourceHeight = 472, OffsetX = 0, OffsetY = 1},
                    new() {SourceX = 1, SourceY = 1, SourceWidth = 416, SourceHeight = 472, OffsetX = 0, OffsetY = 1}
                }
            };

            // The two LED layers use ids 0 and 1 and animation offsets 0 and 1, and each one's
            // offset list holds six values.
            var displayData = new List<DisplayData>
            {
                new DisplayData
                { 
                    // Identifier Main matches the single display of every other family.
                    Identifier = "Main",
                    OnWheelLayer = "device_front",
                    BaseLayer = "device",
                    SpriteSheet = sprite,
                    Width = 588, 
                    Height = 1248,
                    LedLayers = new List<IDeviceDisplayLayer>
                    {
                        //LeftLightring
                        new DisplayLayer(id: 0, assetFile: "light_left", positionX: 87, positionY: 782, animationOffset: 0, animationPositionsOffsetList: new List<int> { 544, 1032, 464, 736, 288, 736 }),
                        //RightLightning
                        new DisplayLayer(id: 1, assetFile: "light_right", positionX: 157, positionY: 762, animationOffset: 1, animationPositionsOffsetList: new List<int> { 688, 968, 744, 832, 896, 832 })
                    }
                }
            };
            return displayData;
        }
        #endregion

        #endregion


        /// <summary>
        /// Builds a new object per call with the same values, 0.25 and true, that
        /// MockDeviceLightConfiguration gives every device, so callers never share an instance.
        /// </summary>
        internal static IlluminationIntensity GetIlluminationIntensitySettings() => new IlluminationIntensity(0.25, true);


        /// <summary>
        /// Only the mouse and keyboard families get settings; every other family, mousepad, headset
        /// and microphone included, falls through the switch and gets null.
        /// </summary>
        internal static KeyAssignmentSettings MockKeyAssignmentSettings(DeviceFamily deviceFamily)
        {
            switch (deviceFamily)
            {
                case DeviceFamily.Mouse:
                    // Five keys with ids 0 to 4. Each ConnectorLinePoints list holds six integers
                    // laid out as three pairs, and negative values occur (the Primary and Side #1
                    // lists reach -45 and -40).
                    var deviceKeys = new List<DeviceKey>()
                    {
                        new DeviceKey()
                        {
                            // Running SetDeviceKeyNamesForMouseDevice over this list renames ids 2
                            // to 4: Wheel Click, Scroll Up and Side #1 become Wheel Center, Wheel
                            // Up and Wheel Down.
                            Id = 0,
                            Name = "Primary",
                            ConnectorLinePoints = new List<int>()
                            {
                                55, 180,
                                5, 130,
                                -45, 130
                            }

                        },
                        new DeviceKey()
                        {
                            Id = 1,
                            Name = "Secondary",
                            ConnectorLinePoints = new List<int>()
                            {
                                205, 160,
                                255, 110,
                                305, 110
                            }
                        },
                        new DeviceKey()
                        {
                            Id = 2,
                            Name = "Wheel Click",
                            ConnectorLinePoints = new List<int>()
                            {
                                125, 150,
                                65, 100,
                                65, 50
                            }
                        },
                        new DeviceKey()
                        {
                            Id = 3,
                            Name = "Scroll Up",
                            ConnectorLinePoints = new List<int>()
                            {
                                130, 145,
                                180, 95,
                                180, 45
                            }
                        },
                        new DeviceKey()
                        {
                            Id = 4,
                            Name = "Side #1",
                            ConnectorLinePoints = new List<int>()
                            {
                                10, 235,
                                -40, 265,
                                -40, 305
                            }
                        },
                    };

                    // The mouse gets an empty layer dictionary, so it has no assignment layers at
                    // all, unlike the keyboard's four.
                    var keySettings = new KeyAssignmentSettings(deviceKeys, new Dictionary<ButtonLayers, AssignmentLayer>());
                    return keySettings;

                case DeviceFamily.Keyboard:


                    // Keys 28 to 31 are the four keys right after TAB (id 27) in the third row
                    // that MockTklIsoKeybardLayout builds.
                    var primaryAssignmentTable = new Dictionary<int, IKeyAssignment>
                    {
                        {28, new Shortcut(Modifiers.None, KeyboardCharacter.Q, 0, "")}, //Computer
                        {29, new Shortcut(Modifiers.None, KeyboardCharacter.W, 0, "")}, //Internet
                        {30, new Shortcut(Modifiers.None, KeyboardCharacter.E, 0, "")}, //PlayPause
                        {31, new Shortcut(Modifiers.None, KeyboardCharacter.R, 0, "")}, //Lock
                    };

                    // All four layers exist even when empty, so a lookup by Primary, Secondary,
                    // Function or EasyShift finds a layer; only Primary holds assignments.
                    var keyboardAssignmentLayers = new Dictionary<ButtonLayers, AssignmentLayer>
                    {
                        {
                            ButtonLayers.Primary, new AssignmentLayer(primaryAssignmentTable)
                        },
                        {ButtonLayers.Secondary, new AssignmentLayer(new Dictionary<int, IKeyAssignment>())},
                        {ButtonLayers.Function, new AssignmentLayer(new Dictionary<int, IKeyAssignment>())},
                        {ButtonLayers.EasyShift, new AssignmentLayer(new Dictionary<int, IKeyAssignment>())}
                    };


                    // The keyboard passes an empty DeviceKeys list, so the key-renaming helpers
                    // find nothing to rename for it; its keys are described by the layout instead.
                    var keyboardKeySettings = new KeyAssignmentSettings(new List<DeviceKey>(), keyboardAssignmentLayers);
                    return keyboardKeySettings;


            }

            // Reached by every family without a case above.
            return null;
        }

        /// <summary>
        /// Set default names on mouse keymap keys.
        /// </summary>
        /// <param name="keyAssignmentSettings"></param>
        internal static void SetDeviceKeyNamesForMouseDevice(KeyAssignmentSettings keyAssignmentSettings)
        {
            // Same guard as the headset helper: a null settings object or a null key list returns
            // with nothing changed.
            if (keyAssignmentSettings is null || keyAssignmentSettings.DeviceKeys is null)
                return;

            foreach (var deviceKey in keyAssignmentSettings.DeviceKeys)
            {
                // Covers ids 0 to 7. The mouse keys from MockKeyAssignmentSettings use only 0 to
                // 4, so cases 5 to 7 matter only for settings with more keys, and any id above 7
                // keeps its name.
                switch (deviceKey.Id)
                {
                    case 0:
                        deviceKey.Name = "Primary";
                        break;
                    case 1:
                        deviceKey.Name = "Secondary";
                        break;
                    case 2:
                        deviceKey.Name = "Wheel Center";
                        break;
                    case 3:
                        deviceKey.Name = "Wheel Up";
                        break;
                    case 4:
                        deviceKey.Name = "Wheel Down";
                        break;
                    case 5:
                        deviceKey.Name = "Left Button #1";
                        break;
                    case 6:
                        deviceKey.Name = "Left Button #2";
                        break;
                    case 7:
                        deviceKey.Name = "Dpi Button";
                        break;
                }
            }
        }

        #region LightConfiguration

        /*
         * This could be a single central serialized metadata configuration file for simulations,
         * but I preferred this per-device approach to stay in the code and debug everything.
         */
        private static DeviceLightInformation MockDeviceLightConfiguration()
        {
            // Every call builds fresh objects, so the five devices do not share light settings,
            // metadata or scene. The custom settings use the Breathing effect at speed 0.5, an
            // empty per-LED colour map, every LightEffectType as available, and intensity 0.25
            // with true.
            var primaryLightSettings = new DeviceLightConfiguration(LightConfigMode.Custom,
                new CustomLightSettings
                {
                    Id = 2,
                    Name = "Yet another custom Light Settings",
                    Color = 4278190335,
                    EffectType = LightEffectType.Breathing,
                    EffectSpeed = 0.5,
                    LedColors = new Dictionary<int, LedColor>(),
                    AvailableEffects = MockAvailableEffects()
                },
                new IlluminationIntensity(0.25, true));

            // Marks lighting as configurable with the no-custom-light flag false; the Aimo
            // capabilities object is default-constructed.
            var capabilities = new LightCapabilities
            {
                Aimo = new AimoCapabilities(),
                LightCanBeConfigured = true,
                HasNoCustomLightCapability = false
            };

            // One LED, number 0, at System.Drawing.Point (0, 780) with Pipe set to Invalid; every
            // family gets this same single LED, however many LED layers its display data declares.
            var leds = new List<Led>()
            {
                new Led()
                {
                    Number = 0,
                    Position = new Point(0,780),
                    Pipe = LedPipe.Invalid
                }
            };

            
            // Unlike the standalone scene from InitializeMockedAimoScene, this one also lists
            // Headset, and each call gives it a new Guid.
            var aimoScene = new AimoSceneModel()
            {
               
                ImageUri = new Uri(_fullAimoImagePath, UriKind.Absolute),
                Name = "Purpleness",
                Id = Guid.NewGuid(),
                SupportedDevices = new List<DeviceFamily>()
                {
                    DeviceFamily.Mouse,
                    DeviceFamily.Keyboard,
                    DeviceFamily.Headset
                }
            };
                

            // LEDs, scene and capabilities form the metadata half; the light settings are passed
            // separately to DeviceLightInformation below.
            var dynamicLightMetadata = new LightConfigurationMetadata(leds, aimoScene, capabilities);

            return new DeviceLightInformation(primaryLightSettings, dynamicLightMetadata);
        }

        /// <summary>
        /// Returns every value of LightEffectType. Enum.GetValues orders values by their underlying
        /// number, so the list follows the enum's numbering rather than its declaration order. A
        /// new list is made per call.
        /// </summary>
        private static List<LightEffectType> MockAvailableEffects()
        {
            var effectiveTypes = Enum.GetValues(typeof(LightEffectType)).Cast<LightEffectType>().ToList();
            return effectiveTypes;
        }
        public static Effect MockLightEffect()
        {
            // Same speed and effect type as the custom settings above, with its own empty map
            // whose values are DeviceLedColor rather than LedColor.
            var effect = new Effect
            {
                Speed = 0.5,
                Type = LightEffectType.Breathing,
                LedColors = new Dictionary<int, DeviceLedColor>()
            };
            return effect;
        }
        #endregion

        /// <summary>
        /// Generates 85 keys with ids 0 to 84, given in build order by the running keyId counter:
        /// Escape and F1 to F12 at Y 26, then rows at Y 104, 168, 232, 296 and 360, then a
        /// three-column block at X 986 to 1110. Ordinary keys step 62 apart, and keys without Width
        /// or Height keep KeyboardKey's defaults. Every key has Secondary and EasyShift in
        /// AdditionalLayers; the F keys, the FN key and the keys with an FN label also have
        /// Function.
        /// </summary>
        internal static KeyboardLayout MockTklIsoKeybardLayout()
        {
            var allKeys = new List<KeyboardKey>();

            allKeys.Add(
                new KeyboardKey()
                {
                    Id = 0,
                    PositionX = 26,
                    PositionY = 26,
                    DefaultLabel = "ESC",
                    AdditionalLayers = new HashSet<ButtonLayers>()
                    {
                        ButtonLayers.Secondary, ButtonLayers.EasyShift
                    }
                });

            // keyId is declared outside the loop so that afterwards it holds 13, the next free id,
            // which every later key takes with keyId++.
            var keyId = 1;
            var startPositionX = 54;
            // X grows by 96 before keys 1, 5 and 9 and by 62 otherwise, from a start of 54.
            // Traced: F1 150, F2 212, F3 274, F4 336, F5 432, F8 618, F9 714, F12 900, which gives
            // three groups of four.
            for (; keyId <= 12; keyId++)
            {
                if ((keyId-1)%4 == 0)
                {
                    startPositionX += 96;
                }
                else
                {
                    startPositionX += 62;
                }
                

                var keyDummy = new KeyboardKey
                {
                    Id = keyId,
                    PositionY = 26,
                    PositionX = startPositionX,
                    DefaultLabel = "F" + keyId,
                    AdditionalLayers = new HashSet<ButtonLayers>()
                    {
                        ButtonLayers.Secondary, ButtonLayers.EasyShift, ButtonLayers.Function
                    }
                };
                // F1 to F4 get no FN label; F5 to F8 become FU1 to FU4 and F9 to F12 become M1 to
                // M4, by subtracting 4 or 8 from the id.
                if (keyId > 4 && keyId < 9)
                {
                    keyDummy.DefaultFNLabel = "FU" + (keyId-4);
                }
                else if (keyId > 8)
                {
                    keyDummy.DefaultFNLabel = "M" + (keyId-8);
                }

                allKeys.Add(keyDummy);
            }

            // keyId is 13 here; keyId++ uses 13 and leaves 14 for the number row.
            allKeys.Add(new KeyboardKey
            {
                Id = keyId++,
                PositionY = 104,
                PositionX = 26,
                DefaultLabel = "^",
                AdditionalLayers = new HashSet<ButtonLayers>()
                {
                    ButtonLayers.Secondary, ButtonLayers.EasyShift
                }
            });

            startPositionX = 26;
            // Twelve number-row keys, ids 14 to 25, at X 88 to 770 (26 plus 62 per key, added
            // before each key). i % 10 yields 1 to 9 and then 0 for the tenth key; keys 11 and 12
            // get the two literal labels instead.
            for (var i = 1; i <= 12; i++)
            {
                startPositionX += 62;
                allKeys.Add(new KeyboardKey
                {
                    Id = keyId++,
                    PositionY = 104,
                    PositionX = startPositionX,
                    DefaultLabel = i == 12 ? "´" : i == 11 ? "ß" : (i % 10).ToString(),
                    AdditionalLayers = new HashSet<ButtonLayers>()
                    {
                        ButtonLayers.Secondary, ButtonLayers.EasyShift
                    }
                });
            }
            // One more step puts BACKSPACE, id 26 and width 124, at 832, right after the twelfth
            // number key at 770.
            startPositionX += 62;
            allKeys.Add(new KeyboardKey
            {
                Id = keyId++,
                PositionY = 104,
                PositionX = startPositionX,
                Width = 124,
                DefaultLabel = "BACKSPACE",
                AdditionalLayers = new HashSet<ButtonLayers>()
                {
                    ButtonLayers.Secondary, ButtonLayers.EasyShift
                }
            });

            startPositionX = 26;
            // TAB takes id 27 at the row start with width 88, and the row's letter keys start at
            // 120.
            allKeys.Add(new KeyboardKey
            {
                Id = keyId++,
                PositionY = 168,
                PositionX = startPositionX,
                Width = 88,
                DefaultLabel = "TAB",
                AdditionalLayers = new HashSet<ButtonLayers>()
                {
                    ButtonLayers.Secondary, ButtonLayers.EasyShift
                }
            });

            startPositionX = 120;
            // Twelve keys, ids 28 to 39, at X 120 to 802, all labelled Q. This loop adds the step
            // after each key, so startPositionX ends at 864, where ENTER goes.
            for (var i = 1; i <= 12; i++)
            {
                allKeys.Add(new KeyboardKey
                {
                    Id = keyId++,
                    PositionY = 168,
                    PositionX = startPositionX,
                    DefaultLabel = "Q",
                    AdditionalLayers = new HashSet<ButtonLayers>()
                    {
                        ButtonLayers.Secondary, ButtonLayers.EasyShift
                    }
                });
                startPositionX += 62;
            }

            // ENTER, id 40, is the only key given a Height (122) and a Type; from Y 168 it reaches
            // below the start of the next row at 232.
            allKeys.Add(new KeyboardKey
            {
                Id = keyId++,
                PositionY = 168,
                PositionX = startPositionX,
                Width = 92,
                Height = 122,
                Type = KeyboardKeyType.Enter,
                DefaultLabel = "ENTER",
                AdditionalLayers = new HashSet<ButtonLayers>()
                {
                    ButtonLayers.Secondary, ButtonLayers.EasyShift
                }
            });

            startPositionX = 26;

            // Id 41, width 104. It switches to the Secondary layer and is the only key with
            // DefaultEasyShiftLabel set.
            allKeys.Add(new KeyboardKey
            {
                Id = keyId++,
                PositionY = 232,
                PositionX = startPositionX,
                Width = 104,
                DefaultLabel = "C-LOCK",
                KeyLayerSwitch = ButtonLayers.Secondary,
                DefaultEasyShiftLabel = "ES",
                AdditionalLayers = new HashSet<ButtonLayers>()
                {
                    ButtonLayers.Secondary, ButtonLayers.EasyShift
                }
            });

            startPositionX = 136;
            // Ids 42 to 53 at X 136 to 818, all labelled A, with the step added after each key.
            for (int i = 1; i <= 12; i++)
            {
                allKeys.Add(new KeyboardKey
                {
                    Id = keyId++,
                    PositionY = 232,
                    PositionX = startPositionX,
                    DefaultLabel = "A",
                    AdditionalLayers = new HashSet<ButtonLayers>()
                    {
                        ButtonLayers.Secondary, ButtonLayers.EasyShift
                    }
                });
                startPositionX += 62;
            }

            startPositionX = 26;
            // LSHIFT, id 54 and width 72, lets the next row's keys start at 104.
            allKeys.Add(new KeyboardKey
            {
                Id = keyId++,
                PositionY = 296,
                PositionX = startPositionX,
                Width = 72,
                DefaultLabel = "LSHIFT",
                AdditionalLayers = new HashSet<ButtonLayers>()
                {
                    ButtonLayers.Secondary, ButtonLayers.EasyShift
                }
            });

            startPositionX = 104;
            // Eleven keys, ids 55 to 65, at X 104 to 724; the loop leaves 786, where RSHIFT (id
            // 66, width 170) is placed.
            for (int i = 1; i <= 11; i++)
            {
                allKeys.Add(new KeyboardKey
                {
                    Id = keyId++,
                    PositionY = 296,
                    PositionX = startPositionX,
                    DefaultLabel = "Y",
                    AdditionalLayers = new HashSet<ButtonLayers>()
                    {
                        ButtonLayers.Secondary, ButtonLayers.EasyShift
                    }
                });
                startPositionX += 62;
            }
            allKeys.Add(new KeyboardKey
            {
                Id = keyId++,
                PositionY = 296,
                PositionX = startPositionX,
                Width = 170,
                DefaultLabel = "RSHIFT",
                AdditionalLayers = new HashSet<ButtonLayers>()
                {
                    ButtonLayers.Secondary, ButtonLayers.EasyShift
                }
            });

            startPositionX = 26;
            // Eight bottom-row keys, ids 67 to 74, each starting as STRG with width 72 and a 78
            // step, leaving 6 between keys. Traced X values: 26, 104, 182, 260 (SPACE), 650, 728
            // (FN), 806, 884.
            for (int i = 1; i <= 8; i++)
            {
                var keyDummy = new KeyboardKey
                {
                    Id = keyId++,
                    PositionY = 360,
                    PositionX = startPositionX,
                    Width = 72,
                    DefaultLabel = "STRG",
                    AdditionalLayers = new HashSet<ButtonLayers>()
                    {
                        ButtonLayers.Secondary, ButtonLayers.EasyShift
                    }
                };
                // Key 4 becomes SPACE with width 384; the extra 312 plus the usual 78 advances X
                // by 390, again leaving 6 after it.
                if (i == 4)
                {
                    keyDummy.Width = 384;
                    keyDummy.DefaultLabel = "SPACE";
                    startPositionX += 312;
                }
                if (i == 6)
                {
                    keyDummy.DefaultLabel = "FN";
                    keyDummy.KeyLayerSwitch = ButtonLayers.Function;
                    // FN gets a new AdditionalLayers set that adds Function, replacing the set
                    // made above instead of editing it.
                    keyDummy.AdditionalLayers = new HashSet<ButtonLayers>()
                    {
                        ButtonLayers.Secondary, ButtonLayers.EasyShift, ButtonLayers.Function
                    };
                }
                // Runs after the SPACE adjustment, which is why the two additions sum to SPACE's
                // advance.
                startPositionX += 78;
                allKeys.Add(keyDummy);

            }

            // Three keys, ids 75 to 77, at X 986, 1048 and 1110 on the number-row line, each with
            // FN label DR and the Function layer.
            startPositionX = 986;
            for (int i = 1; i <= 3; i++)
            {
                allKeys.Add(new KeyboardKey
                {
                    Id = keyId++,
                    PositionY = 104,
                    PositionX = startPositionX,
                    DefaultLabel = "ENTF",
                    DefaultFNLabel = "DR",
                    AdditionalLayers = new HashSet<ButtonLayers>()
                    {
                        ButtonLayers.Secondary, ButtonLayers.EasyShift, ButtonLayers.Function
                    }
                });
                startPositionX += 62;
            }

            startPositionX = 986;
            // Ids 78 to 80 on the Q-row line; the third key (X 1110) switches to EasyShift, the
            // first two to Primary, and none of them has Function.
            for (int i = 1; i <= 3; i++)
            {
                allKeys.Add(new KeyboardKey
                {
                    Id = keyId++,
                    PositionY = 168,
                    PositionX = startPositionX,
                    DefaultLabel = "ENTF",
                    KeyLayerSwitch =
                        i == 3 ? ButtonLayers.EasyShift : ButtonLayers.Primary,
                    AdditionalLayers = new HashSet<ButtonLayers>()
                    {
                        ButtonLayers.Secondary, ButtonLayers.EasyShift
                    }
                });
                startPositionX += 62;
            }

            // UP, id 81, sits at X 1048, above the middle key of the row below, with FN label L4.
            allKeys.Add(new KeyboardKey
            {
                Id = keyId++,
                PositionY = 296,
                PositionX = 1048,
                DefaultLabel = "UP",
                DefaultFNLabel = "L4",
                AdditionalLayers = new HashSet<ButtonLayers>()
                {
                    ButtonLayers.Secondary, ButtonLayers.EasyShift, ButtonLayers.Function
                }
            });

            startPositionX = 986;
            // Ids 82 to 84 at X 986, 1048 and 1110, with FN labels L1 to L3 taken from i.
            for (int i = 1; i <= 3; i++)
            {
                allKeys.Add(new KeyboardKey
                {
                    Id = keyId++,
                    PositionY = 360,
                    PositionX = startPositionX,
                    DefaultLabel = "ARROW",
                    DefaultFNLabel = "L" + i,
                    AdditionalLayers = new HashSet<ButtonLayers>()
                    {
                        ButtonLayers.Secondary, ButtonLayers.EasyShift, ButtonLayers.Function
                    }
                });
                startPositionX += 62;
            }

            // The layout is 1190 by 440; the rightmost keys start at X 1110 and the bottom row at
            // Y 360.
            return new KeyboardLayout(1190, 440, new DefaultKeyInformation(56, 58), allKeys);
        }
    }
}
