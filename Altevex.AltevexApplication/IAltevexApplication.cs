/*
 * Asynchronous query surface for the active profile, a device's configuration, an Aimo scene by
 * theme ID and a typed setting per device; every result is declared nullable.
 */
using System;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceConfig.Models;
using Altevex.AltevexApplication.Models;
using Altevex.AltevexApplication.QueryDevices;

namespace Altevex.AltevexApplication;

public interface IAltevexApplication
{
    Task<AltevexProfile?> GetActiveProfile();
    Task<DeviceConfiguration?> GetDeviceConfiguration(Guid deviceId);
    Task<AimoSceneModel?> GetAimoConfiguration(Guid themeId);
    Task<T?> GetSetting<T>(Guid deviceId, SettingType settingType);
}
