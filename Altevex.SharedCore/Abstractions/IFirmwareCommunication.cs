/*
 * Contract for talking to one device's firmware, identified by DevicePid and tied to a library
 * named by DllName. It covers DPI per level and axis, polling rate, angle snapping, lighting, key
 * functions, shortcuts, remaps and macros per ButtonLayers layer, profiles, battery and cable
 * state, and firmware updates. Most calls are async and return Task<bool> or the value read; a few
 * reads are synchronous and return through out parameters. Device status messages and log lines
 * reach the caller through the callbacks set by SetFunctionCallback and SetLoggingCallback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// This interface provides client the ability to talk to the firmware itself
    /// If there is something added or changed in the firmware this interface should
    /// also to be expanded
    /// </summary>
    public interface IFirmwareCommunication : IDisposable
    {
        /// <summary>
        /// An identifier of device 
        /// </summary>
        int DevicePid { get; }

        int MinLightEffectSpeed { get; }
        int MaxLightEffectSpeed { get; }
        int MaxLightEffectBrightness { get; }
        string DllName { get; set; }

        Task<bool> InitializeDevice();
        Task<bool> ForceInitializeDevice();
        Task<bool> SetAngleSnapping(bool on);
        Task<bool> GetAngleSnapping();
        Task<bool> SetPollingRate(int pollingRate);
        Task<int> GetPollingRate();
        /// <summary>
        /// DPI is set and read per level and per axis; the AllLevels methods move one int per level
        /// in an array.
        /// </summary>
        Task<bool> SetXAxisDpiForLevel(int level, int dpiValue);
        Task<int> GetXAxisDpiForLevel(int level);
        Task<bool> SetYAxisDpiForLevel(int level, int dpiValue);
        Task<int> GetYAxisDpiForLevel(int level);
        Task<int> GetDpiLevel();
        Task<bool> SetDpiLevel(int level);
        Task<int[]> GetXAxisDpiForAllLevels();
        Task<int[]> GetYAxisDpiForAllLevels();
        Task<bool> SetYAxisDpiForAllLevels(int[] dpis);
        Task<bool> SetXAxisDpiForAllLevels(int[] dpis);
        Task<bool> SetKeyData(byte keyNo, int function, ButtonLayers layer); // < Data is send as integer, because function can be greater then 255
        /// <summary>
        /// The Func&lt;int, byte[], Task&gt; shape matches what
        /// IDeviceCallbackFactory.GetOrCreateStatusCallbackFunc returns, so that result can be
        /// passed here.
        /// </summary>
        Task SetFunctionCallback(Func<int, byte[], Task> callbackFunc);
        Task<int> GetKeyData(byte keyNo, ButtonLayers layer);
        Task<bool> SetShortCut(byte keyNo, ButtonLayers layer, byte modifiers, byte hidCode);
        // < out parameters for all
        bool GetShortCut(int keyNo, ButtonLayers layer, out byte modifiers, out byte hidCode);
        Task<bool> SetLedData(byte[] r, byte[] g, byte[] b, byte[] a);
        Task<bool> SetLightEffect(int effectID);
        Task<bool> SetLightBrightness(int brightness);
        Task<bool> SetLightSpeed(int speed);
        Task<int> GetLightEffect();
        Task<int> GetLightBrightness();
        Task<int> GetLightSpeed();
        Task<List<Color>> GetLedData(int OfLeds);
        Task<bool> SetLod(int level);
        Task<int> GetLod();
        Task<bool> SetLedDirectControl(bool enable);
        Task<bool> UpdateLed(byte[] colorData);

        Task<int> GetFirmwareVersion();
        Task<int> GetToneVolume();
        Task<bool> SetToneVolume(int toneVolume);
        Task<bool> SetAutoShutdown(int secs);
        Task<bool> OnDeviceConnected();
        Task<bool> ForceOnDeviceConnected();
        Task<bool> SetBatchEnable(bool enable);
        Task<bool> Apply();
        Task<int> GetBattery();
        Task<bool> IsCableConnected();
        Task<bool> IsInCharging();
        Task<int> GetDeviceStatus();

        /// <summary>
        /// The three overloads drop pid, then binaryFile; each returns bool synchronously and takes
        /// an updateStatus callback carrying an int, a FirmwareUpdateState, a FirmwareUpdateResult
        /// and another int.
        /// </summary>
        bool StartFirmwareUpdate(string pid, string binaryFile, string folderPath, Action<int, FirmwareUpdateState, FirmwareUpdateResult, int> updateStatus);
        bool StartFirmwareUpdate(string binaryFile, string folderPath, Action<int, FirmwareUpdateState, FirmwareUpdateResult, int> updateStatus);
        bool StartFirmwareUpdate(string folderPath, Action<int, FirmwareUpdateState, FirmwareUpdateResult, int> updateStatus);

        Task<bool> SetCurrentProfile(int profileNum);
        Task<int> GetCurrentProfile();
        Task<int> GetProfileCount();

        /// <summary>
        /// The Action&lt;int, string, int&gt; shape matches what
        /// IDeviceCallbackFactory.GetOrCreateLoggingCallbackFunc returns.
        /// </summary>
        Task SetLoggingCallback(Action<int, string, int> callback);

        Task<int> GetFirmwareVersion(int pid);

        /// <summary>
        /// SetMacro returns an int, unlike the bool setters; GetMacro is synchronous and returns
        /// through out parameters the same fields SetMacro takes.
        /// </summary>
        Task<int> SetMacro(byte keyNo, ButtonLayers layer, byte macroType, byte activate, string name, ushort loopCount, ushort keyInfoCount, byte timeBase, byte[] macroData);
        int GetMacro(byte keyNo, ButtonLayers layer, out byte macroType, out byte activate, out string name, out ushort loopCount, out ushort keyInfoCount, out byte timeBase, out byte[] macroData);

        /// <summary>
        /// Bulk reads are synchronous and need the key count from the caller; GetAllRemap returns
        /// ints even though a single remap is a byte.
        /// </summary>
        int[] GetAllKeyData(ButtonLayers layer, int numberOfKeys);
        byte GetRemap(byte keyNo, ButtonLayers layer);
        Task<bool> SetRemap(byte keyNo, ButtonLayers layer, byte hidCode);

        int[] GetAllRemap(ButtonLayers layer, int numberOfKeys);
        Task<bool> SetAllRemap(ButtonLayers layer, byte[] datas);

        Task<bool> SetMicMonitorEncoder(bool enable);
    }
}
