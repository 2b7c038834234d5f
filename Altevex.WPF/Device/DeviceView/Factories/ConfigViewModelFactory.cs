/*
 * Turns device configuration entities into the UI configuration models used by the device view,
 * and turns an edited DPI model back into a DpiSetting. MapToConfigurationModel picks a branch by
 * the runtime type of the profile's family settings. Each branch first fills the fields shared by
 * all devices through MapDeviceModelProperties on a new model, then hands that model to the
 * family-specific mapper. Features the device does not report as capable get the model type's
 * Invalid instance instead of data. DPI mapping runs both ways, with levels stored as parallel X
 * and Y lists plus a current index.
 */
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models;
using Altevex.AltevexApplication.DeviceConfig.Headset.Models;
using Altevex.AltevexApplication.DeviceConfig.Keyboard.Models;
using Altevex.AltevexApplication.DeviceConfig.Microphone.Models;
using Altevex.AltevexApplication.DeviceConfig.Models;
using Altevex.AltevexApplication.DeviceConfig.Mousepad.Models;
using Altevex.SharedCore.Entities.MouseConfiguration;
using Altevex.SharedCore.Entities.MouseConfiguration.Configuration;
using Altevex.WPF.Device.DeviceView.Models;
using Altevex.WPF.Device.DeviceView.Tabs.GeneralControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;

namespace Altevex.WPF.Device.DeviceView.Factories
{
    internal static class ConfigViewModelFactory
    {
        /// <summary>
        /// Colors are given to DPI levels by position. They are looked up in the application
        /// resources by key once, when the class is first used. A built-in color is used when there
        /// is no current application or the key is absent, since the resource indexer then yields
        /// null.
        /// </summary>
        private static readonly List<Color> PresetDpiKnobColors = new List<Color>
        {
            (Color)(System.Windows.Application.Current?.Resources["Deepnight"] ?? Colors.Blue),
            (Color)(System.Windows.Application.Current?.Resources["Shining"] ?? Colors.LightBlue),
            (Color)(System.Windows.Application.Current?.Resources["Cyanoid"] ?? Colors.Green),
            (Color)(System.Windows.Application.Current?.Resources["Peach"] ?? Colors.Pink),
            (Color)(System.Windows.Application.Current?.Resources["Dangerzone"] ?? Colors.Red),
        };

        /// <summary>
        /// Reverses MapDpiSettingToDpiConfigurationModel. Example: levels (800, Y null, not
        /// current) and (1600, Y 3200, current) give ValueX [800, 1600], ValueY [800, 3200] and
        /// Level.Value 1.
        /// </summary>
        public static DpiSetting MapDpiConfigurationModelToDpiSetting(DpiConfigurationModel dpiConfig)
        {
            DpiSetting settingsModel = new DpiSetting
            {
                Level = new DpiLevelSetting(),
                ValueX = new List<int>(),
                ValueY = new List<int>(),
            };

            // The bound is a nullable int, so a null dpiConfig or null Levels makes the comparison
            // false. The loop is then skipped and the lists stay empty.
            for (int i = 0; i < dpiConfig?.Levels?.Count; i++)
            {
                DpiLevelModel config = dpiConfig.Levels[i];
                // If several levels are marked current, the last one wins. If none is marked,
                // Level.Value keeps the default from its DpiLevelSetting.
                if (config.IsCurrent)
                {
                    settingsModel.Level.Value = i;
                }

                settingsModel.ValueX.Add(config.ValueX);
                // A null Y means the Y axis matches X, which is how the reverse mapping stores
                // equal axes. Both lists therefore always get one entry per level.
                settingsModel.ValueY.Add(config.ValueY ?? config.ValueX);
            }


            return settingsModel;
        }

        /// <summary>
        /// Only on the Pad family is a key with Id 0 treated as not assignable. Every key of every
        /// other family is assignable.
        /// </summary>
        public static bool IsKeyAssignable(DeviceKey key, DeviceFamily family)
        {
            return family != DeviceFamily.Pad || key.Id != 0;
        }

        /// <summary>
        /// Throws ArgumentException when the family settings match none of the five handled
        /// configuration types.
        /// </summary>
        internal static DeviceConfigurationUiModel MapToConfigurationModel(DeviceConfiguration configuration)
        {
            var profile = configuration.DeviceProfile.DeviceFamilySettings;

            switch (profile)
            {
                case MouseConfiguration m:
                    return MapMouseModelProperties(
                            MapDeviceModelProperties(new MouseConfigurationModel(), configuration),
                        m);
                case KeyboardConfiguration k:
                    // The keyboard model takes the keyboard information and the key layer
                    // assignments through its constructor, so these are set before the shared
                    // fields are mapped.
                    return MapKeyboardModelProperties(
                            MapDeviceModelProperties(
                                    new KeyboardConfigurationModel(
                                            k.KeyboardInformation,
                                            configuration.DeviceProfile.KeyAssignmentSettings.LayerAssignments),
                                configuration),
                        k);
                case HeadsetConfiguration k:
                    return MapHeadsetModelProperties(
                            MapDeviceModelProperties(new HeadsetConfigurationModel(), configuration),
                            k);

                case MousepadConfiguration mp:
                    return MapMousepadModelProperties(
                            MapDeviceModelProperties(new MousepadConfigurationModel(), configuration),
                            mp);
                case MicrophoneConfiguration mic:
                    return MapMicrophoneModelProperties(
                            MapDeviceModelProperties(new MicrophoneConfigurationModel(), configuration),
                            mic);

                default:
                    throw new ArgumentException("Unknown device configuration type.");
            }
        }

        /// <summary>
        /// Each feature is gated by a capability name checked against the mouse's capability
        /// information. A capable feature is built from the source values, and any other feature
        /// gets that model's Invalid sentinel.
        /// </summary>
        private static MouseConfigurationModel MapMouseModelProperties(MouseConfigurationModel result, MouseConfiguration source)
        {
            if (source.MouseInformation.DeviceCapabilityInformation.IsCapableOf("LiftOffDistance"))
            {
                result.LiftOffDistanceConfigurationModel = new LiftOffDistanceConfigurationModel(source.LiftOffDistance.Level);
            }
            else
            {
                result.LiftOffDistanceConfigurationModel = LiftOffDistanceConfigurationModel.Invalid;
            }

            if (source.MouseInformation.DeviceCapabilityInformation.IsCapableOf("PollingRate"))
            {
                result.PollingRateConfigurationModel = new PollingRateConfigurationModel
                {
                    Rate = source.PollingRateConfiguration.Rate,
                    AvailableRates = source.PollingRateConfiguration.AvailableRates,
                };
            }
            else
            {
                result.PollingRateConfigurationModel = PollingRateConfigurationModel.Invalid;
            }

            if (source.MouseInformation.DeviceCapabilityInformation.IsCapableOf("AngleSnapping"))
            {
                result.AngleSnappingConfigurationModel = new AngleSnappingConfigurationModel
                {
                    Active = source.AngleSnappingConfiguration.Active,
                };
            }
            else
            {
                result.AngleSnappingConfigurationModel = AngleSnappingConfigurationModel.Invalid;
            }

            if (source.MouseInformation.DeviceCapabilityInformation.IsCapableOf("ZeroDebounce"))
            {
                result.ZeroDebounceConfigurationModel = new ZeroDebounceConfigurationModel
                {
                    Active = source.ZeroDebounceConfiguration.Active
                };
            }
            else
            {
                result.ZeroDebounceConfigurationModel = ZeroDebounceConfigurationModel.Invalid;
            }

            if (source.MouseInformation.DeviceCapabilityInformation.IsCapableOf("AutomaticStandby"))
            {
                result.AutomaticStandbyConfigurationModel = new AutomaticStandbyConfigurationModel
                {
                    Active = source.AutomaticStandbyConfiguration.Active,
                    IsCustomMenuOpenned = false,
                };
            }
            else
            {
                result.AutomaticStandbyConfigurationModel = AutomaticStandbyConfigurationModel.Invalid;
            }

            if (source.MouseInformation.DeviceCapabilityInformation.IsCapableOf("PowerSaving"))
            {
                result.PowerSavingConfigurationModel = new PowerSavingConfigurationModel
                {
                    Active = source.PowerSavingConfiguration.Active,
                    IsCustomMenuOpenned = false,
                };
            }
            else
            {
                result.PowerSavingConfigurationModel = PowerSavingConfigurationModel.Invalid;
            }

            // DPI also requires the mouse information to be something other than the shared
            // Invalid instance. This is compared by reference, not by value.
            if (source.MouseInformation.DeviceCapabilityInformation.IsCapableOf("Dpi") && !ReferenceEquals(source.MouseInformation, StaticMouseInformation.Invalid))
            {
                // The called method checks the Dpi capability again. It also returns Invalid when
                // MouseCapabilities is null.
                result.DpiConfigurationOptions = MapDpiSettingToDpiConfigurationModel(source.SensorDpi, source.MouseInformation);
            }
            else
            {
                result.DpiConfigurationOptions = DpiConfigurationModel.Invalid;
            }

            return result;
        }

        /// <summary>
        /// For keyboards, automatic standby is the only capability-gated setting mapped here.
        /// </summary>
        private static KeyboardConfigurationModel MapKeyboardModelProperties(KeyboardConfigurationModel result, KeyboardConfiguration source)
        {
            if (source.KeyboardInformation.DeviceCapabilityInformation.IsCapableOf("AutomaticStandby"))
            {
                result.AutomaticStandbyConfigurationModel = new AutomaticStandbyConfigurationModel
                {
                    Active = source.AutomaticStandbyConfiguration.Active,
                    IsCustomMenuOpenned = false,
                };
            }
            else
            {
                result.AutomaticStandbyConfigurationModel = AutomaticStandbyConfigurationModel.Invalid;
            }

            return result;
        }

        /// <summary>
        /// Generic so that each caller gets its concrete model type back for the family-specific
        /// mapper. The model is changed in place and returned.
        /// </summary>
        private static T MapDeviceModelProperties<T>(T model, DeviceConfiguration source)
            where T : DeviceConfigurationUiModel
        {
            model.DeviceId = source.DeviceId;
            model.DeviceImages = source.DeviceImages;
            model.Name = source.Name;
            model.FirmwareInformation = source.FirmwareInformation;
            model.LightSettings = source.DeviceProfile.LightSettings;
            model.BatteryStatus = source.BatteryStatus;

            // Software profiles are mapped first. If hardware profiles also exist, the block below
            // replaces both DeviceProfile and Profiles. SingleOrDefault throws if more than one
            // profile is active. With no active profile, DeviceProfile is left unchanged.
            if (source.AvailableSoftwareProfiles.Any())
            {
                var profile = source.AvailableSoftwareProfiles.SingleOrDefault(x => x.IsActive);
                if (profile != null)
                {
                    model.DeviceProfile = new DeviceProfileUiModel(profile.ProfileId, profile.ProfileName, DeviceProfileType.Software, 59798, null);
                }

                // Select is lazy, so Profiles re-reads the source profile list each time it is
                // enumerated.
                model.Profiles = source.AvailableSoftwareProfiles.Select(x => new DeviceProfileUiModel(x.ProfileId, x.ProfileName, DeviceProfileType.Software, 59798, null));
            }

            if (source.AvailableHardwareProfiles.Any())
            {
                var hardwareProfile = source.AvailableHardwareProfiles.SingleOrDefault(x => x.IsActive);
                if (hardwareProfile != null)
                {
                    // Hardware profiles have no id and are named by their zero-based slot, shown
                    // one-based: slot 0 becomes "Profile 1". The slot is also passed along so the
                    // profile can be identified.
                    model.DeviceProfile = new DeviceProfileUiModel(Guid.Empty, $"Profile {hardwareProfile.SlotNumber + 1}", DeviceProfileType.Hardware, 59798, hardwareProfile.SlotNumber);
                }

                model.Profiles = source.AvailableHardwareProfiles.Select(x => new DeviceProfileUiModel(Guid.Empty, $"Profile {x.SlotNumber + 1}", DeviceProfileType.Hardware, 59798, x.SlotNumber));
            }

            model.DeviceCapabilities = source.DeviceCapabilities;

            // Clearing first means the model only holds keys from this source. If key settings are
            // null or the Unknown instance, the model is returned with no keys.
            model.DeviceKeys.Clear();

            if (source.DeviceProfile.KeyAssignmentSettings == null ||
                source.DeviceProfile.KeyAssignmentSettings == KeyAssignmentSettings.UnknownKeyAssignmentSettings)
            {
                return model;
            }

            // A null DeviceKeys list is skipped. The return inside the lambda only skips the
            // current key, so a headset ends up with no keys at all.
            source.DeviceProfile.KeyAssignmentSettings.DeviceKeys?.ForEach(key =>
            {
                if (source.Family == DeviceFamily.Headset)
                {
                    return;
                }

                // The line title falls back to "UNASSIGNED" when the key has no assignment. Null
                // connector points leave Points null.
                var deviceKeyModel = new DeviceKeyModel
                {
                    Id = key.Id,
                    ConnectorLineInfoElement = new ConnectorLineInfoElementModel
                    {
                        Id = key.Id,
                        Title = key.KeyAssignment?.FunctionName ?? "UNASSIGNED",
                        Points = key.ConnectorLinePoints?.ToList(),
                        LinePointCollection = ConnectorLineInfoElementModel.PointCollectionFromList(key.ConnectorLinePoints?.ToList()),
                    },
                    IsAssignable = IsKeyAssignable(key, source.Family),
                    KeyAssignment = key.KeyAssignment,
                    LayerIdentifier = key.DisplayLayerIdentifier,
                };
                model.DeviceKeys.Add(deviceKeyModel);
            });

            return model;
        }

        /// <summary>
        /// The level count is the larger of the X and Y list lengths. A missing X falls back to Y,
        /// a missing Y becomes null, and a Y equal to X is stored as null. Example: ValueX [400,
        /// 800, 1600], ValueY [400, 1200], Level.Value 1 gives (400, null), (800, 1200, current),
        /// (1600, null).
        /// </summary>
        private static DpiConfigurationModel MapDpiSettingToDpiConfigurationModel(DpiSetting dpiSetting, StaticMouseInformation mouseInfo)
        {
            if (mouseInfo.DeviceCapabilityInformation.IsCapableOf("Dpi") && mouseInfo.MouseCapabilities != null)
            {
                var result = new DpiConfigurationModel
                {
                    Levels = new List<DpiLevelModel>(),
                    MaxValue = mouseInfo.MouseCapabilities.DpiMax,
                    MinValue = mouseInfo.MouseCapabilities.DpiMin,
                    DpiStep = mouseInfo.MouseCapabilities.DpiStep,
                };

                // A null dpiSetting still yields a usable model with the min, max and step limits
                // but no levels.
                if (dpiSetting != null)
                {
                    for (int i = 0; i < dpiSetting.ValueX.Count || i < dpiSetting.ValueY.Count; i++)
                    {
                        int x = dpiSetting.ValueX.Count > i ? dpiSetting.ValueX[i] : dpiSetting.ValueY[i];
                        int? y = dpiSetting.ValueY.Count > i ? dpiSetting.ValueY[i] : (int?)null;

                        DpiLevelModel levelModel = new DpiLevelModel
                        {
                            IsCurrent = dpiSetting.Level.Value == i,
                            ValueX = x,
                            ValueY = x == y ? null : y,
                            Color = PresetDpiKnobColors[Math.Min(i, PresetDpiKnobColors.Count - 1)],
                        };

                        result.Levels.Add(levelModel);
                    }
                }

                return result;
            }
            else
            {
                return DpiConfigurationModel.Invalid;
            }
        }

        /// <summary>
        /// Each headset setting that is null is replaced by its type's Invalid instance. The
        /// equalizer configuration is copied as is, with no fallback.
        /// </summary>
        private static HeadsetConfigurationModel MapHeadsetModelProperties(HeadsetConfigurationModel result, HeadsetConfiguration source)
        {
            result.Audio3DConfiguration = source.HeadsetSettings.Audio3DConfiguration ?? Audio3DConfiguration.Invalid;
            result.SuperHumanHearingConfiguration = source.HeadsetSettings.SuperHumanHearingConfiguration ?? SuperHumanHearingConfiguration.Invalid;
            result.GameSpatializerConfiguration = source.HeadsetSettings.GameSpatializerConfiguration ?? GameSpatializerConfiguration.Invalid;
            result.ChannelMixConfiguration = source.HeadsetSettings.ChannelMixConfiguration ?? ChannelMixConfiguration.Invalid;
            result.GameDialogLevelConfiguration = source.HeadsetSettings.GameDialogLevelConfiguration ?? GameDialogLevelConfiguration.Invalid;
            result.NoiseGateThresholdConfiguration = source.HeadsetSettings.NoiseGateThresholdConfiguration ?? NoiseGateThresholdConfiguration.Invalid;
            result.VariableMicMonitoringConfiguration = source.HeadsetSettings.VariableMicMonitoringConfiguration ?? VariableMicMonitoringConfiguration.Invalid;
            result.AutomaticStandbyConfiguration = source.HeadsetSettings.AutomaticStandbyConfiguration ?? AutomaticStandbyConfiguration.Invalid;
            result.PowerSavingConfiguration = source.HeadsetSettings.PowerSavingConfiguration ?? PowerSavingConfiguration.Invalid;
            result.VolumeConfiguration = source.HeadsetSettings.VolumeConfiguration ?? VolumeConfiguration.Invalid;
            result.EqualizerConfiguration = source.EqualizerConfiguration;
            return result;
        }

        /// <summary>
        /// Microphones carry only their information object. The return type is the base UI model.
        /// </summary>
        private static DeviceConfigurationUiModel MapMicrophoneModelProperties(MicrophoneConfigurationModel result, MicrophoneConfiguration source)
        {
            result.MicrohponeInformation = source.MicrophoneInformation;
            return result;
        }

        /// <summary>
        /// Mousepads likewise carry only their information object.
        /// </summary>
        private static MousepadConfigurationModel MapMousepadModelProperties(MousepadConfigurationModel result, MousepadConfiguration source)
        {
            result.MousepadInformation = source.MousePadInformation;
            return result;
        }
    }
}
