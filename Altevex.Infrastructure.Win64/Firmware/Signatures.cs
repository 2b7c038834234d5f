namespace Altevex.Infrastructure.Win64.Firmware;

using System;
using System.Runtime.InteropServices;

/// <summary>
/// One delegate per export of a device's platform library. FirmwareCommunication looks each export
/// up by the delegate's name (the part after "+"), so every name here is the exported function's
/// name, and the shapes follow how FirmwareCommunication calls them. Arrays go in as the IntPtr
/// GetPointerFromArray gives; bool is the four-byte BOOL of the default marshalling (an int on the
/// native side); strings are ANSI (char*). The native calling convention is Cdecl, which on x64 is
/// the one Windows convention.
/// </summary>
public static unsafe class Signatures
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetYAxisDpiForAllLevels(int pid, int profile, IntPtr dpis);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetXAxisDpiForAllLevels(int pid, int profile, IntPtr dpis);

    /// <summary>
    /// One entry per LED in each channel array.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetLedData(int pid, int profile, IntPtr r, IntPtr g, IntPtr b, IntPtr a);

    /// <summary>
    /// Calibrates the lift-off distance and reports through the callback. Bound but never called
    /// by FirmwareCommunication, so the shape follows its neighbours: the device and the callback.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool CalibrateLod(int pid, CalibrationCallback callback);

    /// <summary>
    /// Progress of a lift-off calibration, shaped like the firmware update report.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CalibrationCallback(int pid, int status, int result);

    /// <summary>
    /// Fills the caller's buffer with one DPI value per level.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool GetYAxisDpiForAllLevels(int pid, int profile, IntPtr dpis);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool GetXAxisDpiForAllLevels(int pid, int profile, IntPtr dpis);

    /// <summary>
    /// keyInfoCount entries of macro data follow the name; the return value is the macro id.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int SetMacro(
        int pid,
        int profile,
        byte keyNo,
        byte layer,
        byte macroType,
        byte activate,
        [MarshalAs(UnmanagedType.LPStr)] string name,
        ushort loopCount,
        ushort keyInfoCount,
        byte timeBase,
        IntPtr macroData);

    /// <summary>
    /// The name buffer receives a NUL-terminated ANSI name and the data buffer the macro data; both
    /// are the caller's arrays.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetMacro(
        int pid,
        int profile,
        byte keyNo,
        byte layer,
        out byte macroType,
        out byte activate,
        [In, Out, MarshalAs(UnmanagedType.LPArray)] char[] name,
        out ushort loopCount,
        out ushort keyInfoCount,
        out byte timeBase,
        [In, Out] byte[] macroData);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool InitializeDevice(int pid);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool OnDeviceConnected(int pid);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetBatchEnable(int pid, bool enable);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool Apply(int pid);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetCurrentProfile(int pid, int profile);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetCurrentProfile(int pid);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetProfileCount(int pid);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetKeyData(int pid, int profile, byte keyNo, uint function, byte layer);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint GetKeyData(int pid, int profile, byte keyNo, byte layer);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetRemap(int pid, int profile, byte keyNo, byte hidCode, byte layer);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate byte GetRemap(int pid, int profile, byte keyNo, byte layer);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetAllRemap(int pid, int profile, byte layer, IntPtr hidCodes);

    /// <summary>
    /// Returns a pointer to the library's own int array, one entry per key.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr GetAllRemap(int pid, int profile, byte layer);

    /// <summary>
    /// Returns a pointer to the library's own int array, one entry per key.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr GetAllKeyData(int pid, int profile, byte layer);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetShortCut(int pid, int profile, byte keyNo, byte layer, byte modifiers, byte hidCode);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool GetShortCut(int pid, int profile, int keyNo, byte layer, out byte modifiers, out byte hidCode);

    /// <summary>
    /// The library keeps the callback and calls it with an 8-byte report.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SetFunctionCallBack(int pid, HotKeyFunctionCallback callback);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void HotKeyFunctionCallback(int pid, byte* info);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetBattery(int pid);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool IsCableConnected(int pid);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool IsInCharging(int pid);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetFirmwareVersion(int pid);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetDpiLevelEnable(int pid, int profile, int dpiLevel, bool enable);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetUniqueID(int pid, int id);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetYAxisDpiForLevel(int pid, int profile, int dpiLevel, int dpi);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetXAxisDpiForLevel(int pid, int profile, int dpiLevel, int dpi);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetDpiLevel(int pid, int profile, int dpiLevel);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetPollingRate(int pid, int profile, int pollingRate);

    /// <summary>
    /// Exported as "SetDCU".
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetLod(int pid, int level);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetLedTimeout(int pid, int profile, int effectId, int timeout);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetAngleSnapping(int pid, int profile, bool on);

    /// <summary>
    /// 0 means zero debounce on.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetZeroDebounce(int pid, int debounce);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetLightEffect(int pid, int profile, int effectId);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetLightBrightness(int pid, int profile, int brightness);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetLightSpeed(int pid, int profile, int speed);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetSingleLedData(int pid, int ledNum, byte r, byte g, byte b, byte y);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetConfigurationVersion(int pid, int versionNr);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool Reset(int pid);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetUniqueID(int pid);

    /// <summary>
    /// Above 0 means connected.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetDeviceStatus(int pid);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetYAxisDpiForLevel(int pid, int profile, int dpiLevel);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetXAxisDpiForLevel(int pid, int profile, int dpiLevel);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetDpiLevel(int pid, int profile);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetPollingRate(int pid, int profile);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetLedTimeout(int pid, int profile);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetLedTimeoutEffect(int pid, int profile);

    /// <summary>
    /// Exported as "GetDCU".
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetLod(int pid);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool GetAngleSnapping(int pid, int profile);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetZeroDebounce(int pid);

    /// <summary>
    /// Fills the caller's four channel buffers in the order SetLedData takes them: red, green,
    /// blue, alpha.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool GetLedData(int pid, int profile, IntPtr r, IntPtr g, IntPtr b, IntPtr a);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetLightEffect(int pid, int profile);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetLightBrightness(int pid, int profile);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetLightSpeed(int pid, int profile);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetConfigurationVersion(int pid);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void OnDeviceDisconnected(int pid);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetLedDirectControl(int pid, bool enable);

    /// <summary>
    /// Three bytes (R, G, B) per LED.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool UpdateLed(int pid, IntPtr colorData);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GetToneVolume(int pid);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetToneVolume(int pid, int toneVolume);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetAutoShutdown(int pid, int secs);

    /// <summary>
    /// Starts the update and returns; progress and the end come through the callback.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool StartFWUpdate(
        int pid,
        [MarshalAs(UnmanagedType.LPStr)] string binaryFile,
        [MarshalAs(UnmanagedType.LPStr)] string folderPath,
        FirmwareUpdateCallback callback);

    /// <summary>
    /// status 0 = running (result is the progress), 1 = done (result 1 = success, up to 17 an error
    /// code), anything else = failed.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FirmwareUpdateCallback(int pid, int status, int result);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetMicMonitorEncoderEnable(int pid, bool enable);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SetLogCallBack(int pid, LogCallBack callback);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void LogCallBack(int pid, [MarshalAs(UnmanagedType.LPStr)] string message, int len);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int NotImplemented(int pid);
}
