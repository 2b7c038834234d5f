/*
 * Applies setting and light effect changes directly to in-memory mocked device configurations,
 * with no device behind them.
 */
using System;
using Altevex.AltevexApplication.DeviceConfig.Models;
using Altevex.AltevexApplication.Models;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.SharedCore.Entities.MouseConfiguration.Configuration;

namespace Altevex.WPF.WpfApplication.Mocks
{
    internal static class MockedDeviceConfigurator
    {
        /// <summary>
        /// Only mouse family settings are accepted; any other family throws NotSupportedException
        /// before anything changes. Returns true once the setting has been applied.
        /// </summary>
        internal static bool ConfigureMockedDevice(DeviceConfiguration deviceOverview, Setting setting)
        {
            var mouseSettings = deviceOverview.DeviceProfile.DeviceFamilySettings as MouseConfiguration;
            if (mouseSettings != null)
            {
                ConfigureMouse(mouseSettings, setting);
            }
            else
            {
                throw new NotSupportedException($"Configuration of unknown type '{deviceOverview.DeviceProfile.DeviceFamilySettings.GetType()}'.");
            }

            return true;
        }

        private static void ConfigureMouse(MouseConfiguration configuration, Setting setting)
        {
            // The switch only selects the change. The casts of setting.Value run inside the lambda
            // at the call below, so an unsupported type throws before any change, while a Value of
            // the wrong type throws InvalidCastException when the change is applied.
            Action<MouseConfiguration> action;
            switch (setting.Type)
            {
                case SettingType.AngleSnapping:
                    action = x => x.AngleSnappingConfiguration = new AngleSnappingConfiguration((bool) setting.Value);
                    break;

                case SettingType.BasePollingRate:
                    // The existing AvailableRates carry over into the new configuration, so
                    // PollingRateConfiguration must already be non-null.
                    action = x => x.PollingRateConfiguration = new PollingRateConfiguration((int) setting.Value, x.PollingRateConfiguration.AvailableRates);
                    break;

                case SettingType.SensorDpi:
                    action = x => x.SensorDpi = (DpiSetting) setting.Value;
                    break;

                case SettingType.SensorDpiLevel:
                    // Changes the current SensorDpi object in place rather than replacing it, so
                    // SensorDpi must be non-null.
                    action = x => x.SensorDpi.Level = (DpiLevelSetting) setting.Value;
                    break;

                default:
                    throw new NotSupportedException($"Setting of type '{setting.Type}' is not supported for mocked devices.");
            }

            action(configuration);
        }

        internal static bool ConfigureMockedDeviceLightEffect(DeviceConfiguration deviceConfiguration, LightEffectConfigurationChange change)
        {
            // Only LightSettings is null-checked, so when it exists its Configuration must exist
            // too. True is returned even when there are no custom light settings and nothing
            // changed.
            if (deviceConfiguration.DeviceProfile.LightSettings?.Configuration.CustomLightSettings != null)
                deviceConfiguration.DeviceProfile.LightSettings.Configuration.CustomLightSettings.EffectType = change.LightEffect;

            return true;
        }
    }
}
