/*
 * Wraps a native device library that is loaded at run time. The constructors load the DLL from a
 * root folder and bind each named export to a delegate field, leaving the field null when the
 * library lacks that export. Most public methods check their delegate, then call it with
 * DevicePid; many per-profile settings also pass the current profile number, which is read from
 * the library first, and the call usually runs on a Task.Run worker. OnDeviceConnected must
 * succeed before InitializeDevice, and the _deviceConnected and _initialized flags cache both
 * results. Native hotkey, logging and firmware-update callbacks are kept in fields and forwarded
 * to managed delegates, and while a firmware update runs, Dispose and the version query return
 * early.
 */
namespace Altevex.Infrastructure.Win64.Firmware;

using Microsoft.Extensions.Logging;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

public partial class FirmwareCommunication : IFirmwareCommunication
{
    /// <summary>
    /// Length of the buffers that GetYAxisDpiForAllLevels and GetXAxisDpiForAllLevels allocate for
    /// the library to fill, so each read-back array has five entries. The matching setters send
    /// whatever length the caller passes.
    /// </summary>
    private const int NumDpiLevels = 5;
    private const int KeyDataSize = 960;

    /// <summary>
    /// Set once the disposal path has run, so a second Dispose skips the disconnect and FreeLibrary
    /// and only logs. It stays false when Dispose returns early during a firmware update.
    /// </summary>
    private bool _disposed;
    private string _rootPath;
    /// <summary>
    /// Caches a successful InitializeDevice, so later calls return true without calling the
    /// library; ForceInitializeDevice overwrites it. LoadLibrary and LoadMethods also test it, but
    /// it is still false while the constructor runs them.
    /// </summary>
    private bool _initialized = false;
    /// <summary>
    /// Holds the result of OnDeviceConnected or ForceOnDeviceConnected. InitializeDevice refuses to
    /// run until it is true, and nothing in this class sets it back to false.
    /// </summary>
    private bool _deviceConnected = false;

    /// <summary>
    /// Managed hotkey handler stored by SetFunctionCallback. HotKeyFunctionCallbackDelegate passes
    /// it the pid and an 8-byte copy of the native event data.
    /// </summary>
    private Func<int, byte[], Task> _hotkeyCallbackFunc;
    /// <summary>
    /// Managed log handler stored by SetLoggingCallback. LoggingCallbackDelegate forwards each
    /// native log message to it unchanged.
    /// </summary>
    private Action<int, string, int> _loggingCallbackAction;
    private Action<int, FirmwareUpdateState, FirmwareUpdateResult, int> _fwUpdateCallbackAction;
    /// <summary>
    /// True from the start of StartFirmwareUpdate until the status callback reports status 1 or a
    /// failure status. While it is true, Dispose returns early and GetFirmwareVersion answers 0
    /// without asking the device.
    /// </summary>
    private bool _isUpdatingFirmware = false;

    /// <summary>
    /// Keeps the delegate passed to the native update routine referenced. A delegate handed to
    /// native code stays valid only while managed code holds a reference to it, and the library
    /// calls this one for the whole update.
    /// </summary>
    private Signatures.FirmwareUpdateCallback _firmwareUpdateCallback;
    /// <summary>
    /// Keeps the native log callback referenced after registration, for the same lifetime reason as
    /// _firmwareUpdateCallback.
    /// </summary>
    private Signatures.LogCallBack _logCallback;

    /// <summary>
    /// Set only by the four-argument constructor. Dispose and OnDeviceDisconnected log through the
    /// null-conditional operator, while the other logging methods call it directly.
    /// </summary>
    private ILogger<FirmwareCommunication> _logger;

    /// <summary>
    /// This field and the ones after it each hold one native export, filled by LoadMethods. A field
    /// stays null when the library lacks that export, and the public wrappers turn that into
    /// NotImplementedException.
    /// </summary>
    private Signatures.SetYAxisDpiForAllLevels _setYAxisDpiForAllLevels;
    private Signatures.SetXAxisDpiForAllLevels _setXAxisDpiForAllLevels;
    private Signatures.SetLedData _setLedData;
    private Signatures.CalibrateLod _calibrateLod;
    private Signatures.CalibrationCallback _calibrationCallback;
    private Signatures.GetYAxisDpiForAllLevels _getYAxisDpiForAllLevels;
    private Signatures.GetXAxisDpiForAllLevels _getXAxisDpiForAllLevels;
    private Signatures.SetMacro _setMacro;
    private Signatures.GetMacro _getMacro;
    private Signatures.InitializeDevice _initializeDevice;
    private Signatures.OnDeviceConnected _onDeviceConnected;
    private Signatures.SetBatchEnable _setBatchEnable;
    private Signatures.Apply _apply;
    private Signatures.SetCurrentProfile _setCurrentProfile;
    private Signatures.GetCurrentProfile _getCurrentProfile;
    private Signatures.GetProfileCount _getProfileCount;
    private Signatures.SetKeyData _setKeyData;
    private Signatures.GetKeyData _getKeyData;
    private Signatures.SetRemap _setRemap;
    private Signatures.GetRemap _getRemap;
    private Signatures.SetAllRemap _setAllRemap;
    private Signatures.GetAllRemap _getAllRemap;
    private Signatures.GetAllKeyData _getAllKeyData;
    private Signatures.SetShortCut _setShortCut;
    private Signatures.GetShortCut _getShortCut;
    private Signatures.SetFunctionCallBack _setFunctionCallback;
    /// <summary>
    /// Keeps the delegate for HotKeyFunctionCallbackDelegate referenced after SetFunctionCallback
    /// registers it, so the library keeps a valid callback.
    /// </summary>
    private Signatures.HotKeyFunctionCallback _hotkeyFunctionCallback;
    private Signatures.GetBattery _getBattery;
    private Signatures.IsCableConnected _isCableConnected;
    private Signatures.IsInCharging _isInCharging;
    private Signatures.GetFirmwareVersion _getFirmwareVersion;
    private Signatures.SetDpiLevelEnable _setDpiLevelEnable;
    private Signatures.SetUniqueID _setUniqueId;
    private Signatures.SetYAxisDpiForLevel _setYAxisDpiForLevel;
    private Signatures.SetXAxisDpiForLevel _setXAxisDpiForLevel;
    private Signatures.SetDpiLevel _setDpiLevel;
    private Signatures.SetPollingRate _setPollingRate;
    private Signatures.SetLod _setLod;
    private Signatures.SetLedTimeout _setLedTimeout;
    private Signatures.SetAngleSnapping _setAngleSnapping;
    private Signatures.SetZeroDebounce _setZeroDebounce;
    private Signatures.SetLightEffect _setLightEffect;
    private Signatures.SetLightBrightness _setLightBrightness;
    private Signatures.SetLightSpeed _setLightSpeed;
    private Signatures.SetSingleLedData _setSingleLedData;
    private Signatures.SetConfigurationVersion _setConfigurationVersion;
    private Signatures.Reset _reset;
    private Signatures.GetUniqueID _getUniqueId;
    private Signatures.GetDeviceStatus _getDeviceStatus;
    private Signatures.GetYAxisDpiForLevel _getYAxisDpiForLevel;
    private Signatures.GetXAxisDpiForLevel _getXAxisDpiForLevel;
    private Signatures.GetDpiLevel _getDpiLevel;
    private Signatures.GetPollingRate _getPollingRate;
    private Signatures.GetLedTimeout _getLedTimeout;
    private Signatures.GetLedTimeoutEffect _getLedTimeoutEffect;
    private Signatures.GetLod _getLod;
    private Signatures.GetAngleSnapping _getAngleSnapping;
    private Signatures.GetZeroDebounce _getZeroDebounce;
    private Signatures.GetLedData _getLedData;
    private Signatures.GetLightEffect _getLightEffect;
    private Signatures.GetLightBrightness _getLightBrightness;
    private Signatures.GetLightSpeed _getLightSpeed;
    private Signatures.GetConfigurationVersion _getConfigurationVersion;
    private Signatures.OnDeviceDisconnected _onDeviceDisconnected;
    private Signatures.SetLedDirectControl _setLedDirectControl;
    private Signatures.UpdateLed _updateLed;
    private Signatures.GetToneVolume _getToneVolume;
    private Signatures.SetToneVolume _setToneVolume;
    private Signatures.SetAutoShutdown _setAutoShutdown;

    private Signatures.StartFWUpdate _startFwUpdate;
    private Signatures.SetMicMonitorEncoderEnable _setMicMonitorEnabled;
    private Signatures.SetLogCallBack _setLogCallback;

    private Signatures.NotImplemented _notImplemented;

    /// <summary>
    /// File name of the library, which LoadLibrary combines with the root folder. Both the
    /// constructor and LoadLibrary assign it.
    /// </summary>
    public string DllName { get; set; }

    /// <summary>
    /// Range constants for light effect speed and brightness. SetLightSpeed and SetLightBrightness
    /// pass their argument to the library without checking it against these values.
    /// </summary>
    public int MinLightEffectSpeed => 1;
    public int MaxLightEffectSpeed => 11;
    public int MaxLightEffectBrightness => 255;

    /// <summary>
    /// Module handle returned by Kernel32.LoadLibrary. It is zero until loading succeeds,
    /// GetDelegate uses it for every export lookup, and Dispose uses it to free the library.
    /// </summary>
    IntPtr _dllPtr = IntPtr.Zero;

    #region Construct/Destruct
    /// <summary>
    /// Loads the library and binds its exports before anything else, and throws if the file is
    /// missing or cannot be loaded. With this constructor DevicePid stays 0 and no logger is set.
    /// </summary>
    public FirmwareCommunication(string dllName, string dllRootPath)
    {
        DllName = dllName;

        this.LoadLibrary(DllName, dllRootPath);
        this.LoadMethods();
    }

    /// <summary>
    /// Chains to the loading constructor first, so the library and exports are in place before
    /// DevicePid and the logger are assigned and the creation is logged.
    /// </summary>
    public FirmwareCommunication(string dllName, string dllRootPath, int devicePid, ILogger<FirmwareCommunication> logger) : this(dllName, dllRootPath)
    {
        DevicePid = devicePid;

        _logger = logger;

        _logger.LogInformation("Creating FwComm for " + PidConverter.PidIntToString(DevicePid, true));
    }

    /// <summary>
    /// Device product id passed as the first argument of almost every native call. It can only be
    /// set by the constructor.
    /// </summary>
    public int DevicePid { get; }

    /// <summary>
    /// GC.SuppressFinalize runs even when Dispose(true) returned early because of a firmware
    /// update. In that case the finalizer never frees the library, and a later explicit Dispose
    /// call, made after the update has ended, has to do it.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        _logger?.LogInformation("Disposing FirmwareCommunication for " + PidConverter.PidIntToString(DevicePid, true));

        if (_isUpdatingFirmware)
        {
            // When updating Firmware, we need to keep the reference to the firmware communication to be able to set the Uid of the device.
            // If we don't we wouldn't be able to set the Uid to the new device.
            return;
        }

        if (!_disposed)
        {
            // A zero handle means loading never succeeded, so there is nothing to disconnect or
            // free.
            if (_dllPtr != IntPtr.Zero)
            {
                // The disconnect is sent before FreeLibrary because the delegate points into the
                // loaded module, and it is sent only if that export was found.
                if (_onDeviceDisconnected != null)
                {
                    OnDeviceDisconnected();
                }

                Kernel32.FreeLibrary(_dllPtr);
            }

            // The object is marked disposed even when the handle was zero, so a repeated call only
            // logs.
            _disposed = true;
        }
        _logger?.LogInformation("Done disposing FirmwareCommunication for " + PidConverter.PidIntToString(DevicePid, true));
    }

    /// <summary>
    /// Runs the same path as Dispose when Dispose was never called, including the native disconnect
    /// and FreeLibrary, unless a firmware update is still marked as running.
    /// </summary>
    ~FirmwareCommunication()
    {
        this.Dispose(false);
    }
    #endregion

    #region General
    /// <summary>
    /// Requires a prior successful OnDeviceConnected; without it the method logs and throws
    /// InvalidOperationException. After one success it returns true without calling the library
    /// again. A false native result leaves _initialized false, so the next call tries again.
    /// </summary>
    public async Task<bool> InitializeDevice()
    {
        _logger.LogInformation("InitializeDevice for " + PidConverter.PidIntToString(DevicePid, true));

        if (!_deviceConnected)
        {
            _logger.LogError("OnDeviceConnected was not called beforehand");
            throw new InvalidOperationException("OnDeviceConnected needs to be called first");
        }

        if (_initialized)
        {
            return true;
        }
        if (_initializeDevice == null)
        {
            _logger.LogError("InitializeDevice method was not loaded from Platform Dll");
            throw new NotImplementedException("This function was not loaded");
        }

        _initialized = await Task.Run(() => _initializeDevice(DevicePid));

        return _initialized;
    }

    /// <summary>
    /// Calls the native initializer without any guard. It skips the connection check, the cached
    /// result and the null check on the delegate, and overwrites _initialized with whatever the
    /// library returns.
    /// </summary>
    public async Task<bool> ForceInitializeDevice()
    {
        _logger.LogInformation("ForceinitializeDevice for " + PidConverter.PidIntToString(DevicePid, true));

        _initialized = await Task.Run(() => _initializeDevice(DevicePid));

        return _initialized;
    }

    /// <summary>
    /// Returns false without calling the library when a connection is already recorded, so false
    /// can mean either "already connected" or a native failure. A true native result is cached in
    /// _deviceConnected.
    /// </summary>
    public async Task<bool> OnDeviceConnected()
    {
        _logger.LogInformation("OnDeviceConnected for " + PidConverter.PidIntToString(DevicePid, true));

        if (_deviceConnected)
        {
            return false;
        }
        if (_onDeviceConnected == null)
        {
            _logger.LogError("OnDeviceConnected method was not loaded from Platform Dll");
            throw new NotImplementedException("This function was not loaded");
        }

        _deviceConnected = await Task.Run(() => _onDeviceConnected(DevicePid));

        return _deviceConnected;
    }

    /// <summary>
    /// Calls the native connect routine whatever _deviceConnected holds and overwrites the flag
    /// with the result. This is how to reconnect, because OnDeviceDisconnected leaves the flag set.
    /// </summary>
    public async Task<bool> ForceOnDeviceConnected()
    {
        _logger.LogInformation("ForceOnDeviceConnected for " + PidConverter.PidIntToString(DevicePid, true));

        _deviceConnected = await Task.Run(() => _onDeviceConnected(DevicePid));

        return _deviceConnected;
    }

    /// <summary>
    /// Passes the flag straight to the library for this device and returns the native result.
    /// Nothing in this class pairs it with Apply.
    /// </summary>
    public async Task<bool> SetBatchEnable(bool enable)
    {
        if (_setBatchEnable == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _setBatchEnable(DevicePid, enable));
    }

    public async Task<bool> Apply()
    {
        if (_apply == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _apply(DevicePid));
    }

    /// <summary>
    /// Like most wrappers here, the native call runs on a thread-pool worker through Task.Run, and
    /// ConfigureAwait(false) lets the continuation resume without the caller's synchronization
    /// context.
    /// </summary>
    public async Task<int> GetBattery()
    {
        if (_getBattery == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _getBattery(DevicePid)).ConfigureAwait(false);
    }

    public async Task<bool> IsCableConnected()
    {
        if (_isCableConnected == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _isCableConnected(DevicePid)).ConfigureAwait(false);

    }

    public async Task<bool> IsInCharging()
    {
        if (_isInCharging == null)
        {
            throw new NotImplementedException("The _isInCharging function was not loaded");
        }
        return await Task.Run(() => _isInCharging(DevicePid)).ConfigureAwait(false);
    }

    /// <summary>
    /// Reads the firmware version of this device by passing DevicePid to the overload below.
    /// </summary>
    public async Task<int> GetFirmwareVersion()
    {
        return await this.GetFirmwareVersion(DevicePid);
    }

    /// <summary>
    /// Takes an explicit pid, so the version of another device can be read through the same loaded
    /// library. During a firmware update it returns 0 without a native call, so callers cannot tell
    /// 0 from "update in progress".
    /// </summary>
    public async Task<int> GetFirmwareVersion(int pid)
    {
        if (_getFirmwareVersion == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        if (_isUpdatingFirmware)
        {
            // So we don't need to lock the device or the bridge is fine
            return 0;
        }

        return await Task.Run(() => _getFirmwareVersion(pid)).ConfigureAwait(false);
    }

    public async Task<bool> SetUniqueId(int id)
    {
        if (_setUniqueId == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _setUniqueId(DevicePid, id)).ConfigureAwait(false);
    }

    public async Task<bool> SetCurrentProfile(int profileNum)
    {
        if (_setCurrentProfile == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _setCurrentProfile(DevicePid, profileNum)).ConfigureAwait(false);
    }

    /// <summary>
    /// The native profile query runs synchronously on the caller's thread. Task.Run only wraps the
    /// number already read, so the await does no blocking work.
    /// </summary>
    public async Task<int> GetCurrentProfile()
    {
        if (_getCurrentProfile == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        int profileNumber = _getCurrentProfile(DevicePid);

        return await Task.Run(() => profileNumber).ConfigureAwait(false);
    }

    public async Task<int> GetProfileCount()
    {
        if (_getProfileCount == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _getProfileCount(DevicePid)).ConfigureAwait(false);
    }

    /// <summary>
    /// Per-profile setters like this one first read the current profile from the library on the
    /// caller's thread, then write to that profile. They call _getCurrentProfile directly, so the
    /// GetCurrentProfile export has to be loaded.
    /// </summary>
    public async Task<bool> SetDpiLevelEnable(int dpiLevel, bool enable)
    {
        if (_setDpiLevelEnable == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        await Task.Run(() => _setDpiLevelEnable(
            DevicePid,
            profileNum,
            dpiLevel,
            enable)).ConfigureAwait(false);

        // The native result is not inspected; once the call returns, the method reports true.
        return true;
    }

    public async Task<bool> SetYAxisDpiForLevel(int dpiLevel, int dpi)
    {
        if (_setYAxisDpiForLevel == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _setYAxisDpiForLevel(
            DevicePid,
            profileNum,
            dpiLevel,
            dpi)).ConfigureAwait(false);
    }

    public async Task<bool> SetXAxisDpiForLevel(int dpiLevel, int dpi)
    {
        if (_setXAxisDpiForLevel == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _setXAxisDpiForLevel(
            DevicePid,
            profileNum,
            dpiLevel,
            dpi)).ConfigureAwait(false);
    }

    /// <summary>
    /// Selects the active DPI level in the current profile. Like SetDpiLevelEnable, it reports true
    /// whatever the native call returns.
    /// </summary>
    public async Task<bool> SetDpiLevel(int level)
    {
        if (_setDpiLevel == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        await Task.Run(() => _setDpiLevel(
            DevicePid,
            profileNum,
            level)).ConfigureAwait(false);

        return true;
    }

    /// <summary>
    /// Writes the polling rate into the current profile and returns true without checking the
    /// native result.
    /// </summary>
    public async Task<bool> SetPollingRate(int pollingRate)
    {
        if (_setPollingRate == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        await Task.Run(() => _setPollingRate(
            DevicePid,
            profileNum,
            pollingRate)).ConfigureAwait(false);

        return true;
    }

    /// <summary>
    /// Writes both the effect id and the timeout into the current profile in one native call, and
    /// returns the library's result.
    /// </summary>
    public async Task<bool> SetLedTimeout(int effectId, int timeout)
    {
        if (_setLedTimeout == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _setLedTimeout(
            DevicePid,
            profileNum,
            effectId,
            timeout)).ConfigureAwait(false);
    }

    /// <summary>
    /// Unlike the DPI and light setters, this value is sent without a profile number. LoadMethods
    /// binds the delegate to the export named SetDCU.
    /// </summary>
    public async Task<bool> SetLod(int level)
    {
        if (_setLod == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _setLod(
            DevicePid,
            level)).ConfigureAwait(false);
    }

    /// <summary>
    /// Writes the switch into the current profile and reports true without checking the native
    /// result.
    /// </summary>
    public async Task<bool> SetAngleSnapping(bool on)
    {
        if (_setAngleSnapping == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        await Task.Run(() => _setAngleSnapping(
            DevicePid,
            profileNum,
            on)).ConfigureAwait(false);

        return true;
    }

    /// <summary>
    /// Off sends a debounce value of 10. GetZeroDebounce reads the switch back as on only when the
    /// device reports exactly 0, so 10 or any other stored value, for example 4, reads as off.
    /// </summary>
    public async Task<bool> SetZeroDebounce(bool on)
    {
        if (_setZeroDebounce == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        // Zero debounce turned on means a debounce value of 0
        return await Task.Run(() => _setZeroDebounce(
            DevicePid,
            on ? 0 : 10)).ConfigureAwait(false);
    }

    public async Task<bool> SetLightEffect(int effectID)
    {
        if (_setLightEffect == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _setLightEffect(
            DevicePid,
            profileNum,
            effectID));
    }

    public async Task<bool> SetLightSpeed(int speed)
    {
        if (_setLightSpeed == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _setLightSpeed(
            DevicePid,
            profileNum,
            speed));
    }

    public async Task<bool> SetLightBrightness(int brightness)
    {
        if (_setLightBrightness == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _setLightBrightness(
            DevicePid,
            profileNum,
            brightness));
    }

    /// <summary>
    /// Writes one LED by index with four channel bytes in r, g, b, y order. No profile number is
    /// sent.
    /// </summary>
    public async Task<bool> SetSingleLedData(int ledNum, byte r, byte g, byte b, byte y)
    {
        if (_setSingleLedData == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _setSingleLedData(
            DevicePid,
            ledNum,
            r,
            g,
            b,
            y)).ConfigureAwait(false);
    }

    /// <summary>
    /// Stores a configuration version number on the device with no profile. GetConfigurationVersion
    /// reads it back the same way.
    /// </summary>
    public async Task<bool> SetConfigurationVersion(int versionNr)
    {
        if (_setConfigurationVersion == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _setConfigurationVersion(
            DevicePid,
            versionNr)).ConfigureAwait(false);
    }

    public async Task<bool> Reset()
    {
        if (_reset == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _reset(DevicePid)).ConfigureAwait(false);
    }

    public async Task<int> GetUniqueId()
    {
        if (_getUniqueId == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _getUniqueId(DevicePid)).ConfigureAwait(false);
    }

    public async Task<int> GetDeviceStatus()
    {
        if (_getDeviceStatus == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _getDeviceStatus(DevicePid)).ConfigureAwait(false);
    }

    /// <summary>
    /// Reads the Y-axis DPI of one level from the current profile, which is looked up first on the
    /// caller's thread.
    /// </summary>
    public async Task<int> GetYAxisDpiForLevel(int dpiLevel)
    {
        if (_getYAxisDpiForLevel == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _getYAxisDpiForLevel(
            DevicePid,
            profileNum,
            dpiLevel)).ConfigureAwait(false);
    }

    public async Task<int> GetXAxisDpiForLevel(int dpiLevel)
    {
        if (_getXAxisDpiForLevel == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _getXAxisDpiForLevel(
            DevicePid,
            profileNum,
            dpiLevel)).ConfigureAwait(false);
    }

    public async Task<int> GetDpiLevel()
    {
        if (_getDpiLevel == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _getDpiLevel(
            DevicePid,
            profileNum)).ConfigureAwait(false);
    }

    public async Task<int> GetPollingRate()
    {
        if (_getPollingRate == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _getPollingRate(
            DevicePid,
            profileNum)).ConfigureAwait(false);
    }

    public async Task<int> GetLedTimeout()
    {
        if (_getLedTimeout == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _getLedTimeout(
            DevicePid,
            profileNum)).ConfigureAwait(false);

    }

    public async Task<int> GetLedTimeoutEffect()
    {
        if (_getLedTimeoutEffect == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _getLedTimeoutEffect(
            DevicePid,
            profileNum)).ConfigureAwait(false);
    }

    /// <summary>
    /// Reads the value through the export named GetDCU, with no profile number, matching SetLod.
    /// </summary>
    public async Task<int> GetLod()
    {
        if (_getLod == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _getLod(
            DevicePid)).ConfigureAwait(false);
    }

    public async Task<bool> GetAngleSnapping()
    {
        if (_getAngleSnapping == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _getAngleSnapping(
            DevicePid,
            profileNum)).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns true only when the native debounce value is exactly 0, which is the value
    /// SetZeroDebounce writes for on.
    /// </summary>
    public async Task<bool> GetZeroDebounce()
    {
        if (_getZeroDebounce == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _getZeroDebounce(DevicePid) == 0).ConfigureAwait(false);
    }

    public async Task<int> GetLightEffect()
    {
        if (_getLightEffect == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _getLightEffect(
            DevicePid,
            profileNum)).ConfigureAwait(false);
    }

    public async Task<int> GetLightSpeed()
    {
        if (_getLightSpeed == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _getLightSpeed(
            DevicePid,
            profileNum)).ConfigureAwait(false);
    }

    public async Task<int> GetLightBrightness()
    {
        if (_getLightBrightness == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _getLightBrightness(
            DevicePid,
            profileNum)).ConfigureAwait(false);
    }

    public async Task<int> GetConfigurationVersion()
    {
        if (_getConfigurationVersion == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _getConfigurationVersion(DevicePid)).ConfigureAwait(false);
    }

    /// <summary>
    /// Runs synchronously and leaves _deviceConnected and _initialized unchanged. After a
    /// disconnect, OnDeviceConnected still returns false and InitializeDevice still returns the
    /// cached true; ForceOnDeviceConnected and ForceInitializeDevice call the library again.
    /// Dispose calls this before freeing the library.
    /// </summary>
    public void OnDeviceDisconnected()
    {
        _logger?.LogInformation("OnDeviceDisconnected for " + PidConverter.PidIntToString(DevicePid, true));

        if (_onDeviceDisconnected == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        _onDeviceDisconnected(DevicePid);
    }

    public async Task<int> NotImplemented()
    {
        if (_notImplemented == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _notImplemented(DevicePid)).ConfigureAwait(false);
    }

    /// <summary>
    /// The function code is converted to uint before the null check, so a negative value throws
    /// OverflowException even when the export is missing. The layer enum is narrowed to a byte for
    /// the native call.
    /// </summary>
    public async Task<bool> SetKeyData(byte keyNo, int function, ButtonLayers layer)
    {
        var functionAsUint = Convert.ToUInt32(function);

        if (_setKeyData == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _setKeyData(
            DevicePid,
            profileNum,
            keyNo,
            functionAsUint,
            (byte)layer)).ConfigureAwait(false);
    }

    /// <summary>
    /// The native value goes through Convert.ToInt32, which throws OverflowException for a value
    /// outside the int range. That exception surfaces when the task is awaited.
    /// </summary>
    public async Task<int> GetKeyData(byte keyNo, ButtonLayers layer)
    {
        if (_getKeyData == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => Convert.ToInt32(_getKeyData(
            DevicePid,
            profileNum,
            keyNo,
            (byte)layer)));
    }

    /// <summary>
    /// The native argument order is key, layer, modifier byte, HID code, the same order as this
    /// method's parameters, after the pid and the current profile.
    /// </summary>
    public async Task<bool> SetShortCut(byte keyNo, ButtonLayers layer, byte modifiers, byte hidCode)
    {
        if (_setShortCut == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _setShortCut(
            DevicePid,
            profileNum,
            keyNo,
            (byte)layer,
            modifiers,
            hidCode));
    }

    /// <summary>
    /// Fully synchronous: the profile lookup and the native read both run on the caller's thread.
    /// The modifier byte and the HID code come back through the native call's out parameters.
    /// </summary>
    public bool GetShortCut(int keyNo, ButtonLayers layer, out byte modifiers, out byte hidCode)
    {
        if (_getShortCut == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);
        return _getShortCut(
            DevicePid,
            profileNum,
            keyNo,
            (byte)layer,
            out modifiers,
            out hidCode);
    }

    /// <summary>
    /// The native function takes the HID code before the layer byte, which is the reverse of this
    /// method's parameter order.
    /// </summary>
    public async Task<bool> SetRemap(byte keyNo, ButtonLayers layer, byte hidCode)
    {
        if (_setRemap == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return await Task.Run(() => _setRemap(
            DevicePid,
            profileNum,
            keyNo,
            hidCode,
            (byte)layer));
    }

    /// <summary>
    /// Synchronous like GetShortCut; it returns the single remap byte the library reports for the
    /// key on that layer of the current profile.
    /// </summary>
    public byte GetRemap(byte keyNo, ButtonLayers layer)
    {
        if (_getRemap == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        return _getRemap(
            DevicePid,
            profileNum,
            keyNo,
            (byte)layer);
    }

    /// <summary>
    /// An empty array logs an error and returns false without calling the library, and a null array
    /// throws at the Length check. Here the profile is read inside the worker, so both native calls
    /// run off the caller's thread.
    /// </summary>
    public async Task<bool> SetAllRemap(ButtonLayers layer, byte[] datas)
    {
        if (_setAllRemap == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        if (datas.Length == 0)
        {
            _logger.LogError("SetAllRemap datas array can't be emtpy");
            return false;
        }

        return await Task.Run(() =>
        {
            var profileNum = _getCurrentProfile(DevicePid);

            return _setAllRemap(
            DevicePid,
            profileNum,
            (byte)layer,
            this.GetPointerFromArray(datas));
        }).ConfigureAwait(false);

    }

    /// <summary>
    /// The native call returns a pointer, and numberOfKeys ints are copied from it into a new
    /// managed array, so the count must not exceed what the library exposes there. A count of zero
    /// yields an empty array, and a negative count throws when the array is created.
    /// </summary>
    public int[] GetAllRemap(ButtonLayers layer, int numberOfKeys)
    {
        if (_getAllRemap == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);
        var p = _getAllRemap(
            DevicePid,
            profileNum,
            (byte)layer);

        var arrayResult = new int[numberOfKeys];
        Marshal.Copy(p, arrayResult, 0, numberOfKeys);

        return arrayResult;
    }

    /// <summary>
    /// Same copy pattern as GetAllRemap, reading the key data of one layer of the current profile
    /// into a numberOfKeys-long int array.
    /// </summary>
    public int[] GetAllKeyData(ButtonLayers layer, int numberOfKeys)
    {
        if (_getAllKeyData == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);
        var p = _getAllKeyData(
            DevicePid,
            profileNum,
            (byte)layer);

        var arrayResult = new int[numberOfKeys];
        Marshal.Copy(p, arrayResult, 0, numberOfKeys);

        return arrayResult;
    }

    /// <summary>
    /// Stores the managed handler and keeps HotKeyFunctionCallbackDelegate in a field so it
    /// outlives this call, then registers that delegate with the library for DevicePid. The unsafe
    /// block is needed because the callback takes a byte pointer. Calling this again replaces the
    /// stored handler.
    /// </summary>
    public async Task SetFunctionCallback(Func<int, byte[], Task> callbackFunc)
    {
        _logger.LogInformation("SetFunctionCallback for " + PidConverter.PidIntToString(DevicePid, true));

        if (_setFunctionCallback == null)
        {
            throw new NotImplementedException("This Function was not loaded");
        }

        _hotkeyCallbackFunc = callbackFunc;

        unsafe { _hotkeyFunctionCallback = this.HotKeyFunctionCallbackDelegate; }

        await Task.Run(() => _setFunctionCallback(DevicePid, _hotkeyFunctionCallback)).ConfigureAwait(false);
    }

    /// <summary>
    /// Same registration pattern as SetFunctionCallback: the managed action is stored, the native
    /// delegate is kept in _logCallback, and then it is passed to the library.
    /// </summary>
    public async Task SetLoggingCallback(Action<int, string, int> callback)
    {
        if (_setLogCallback == null)
        {
            throw new NotImplementedException("This functino was not loaded");
        }

        _logger.LogInformation("Set Logging Callback for " + PidConverter.PidIntToString(DevicePid, true));

        _loggingCallbackAction = callback;

        _logCallback = LoggingCallbackDelegate;

        await Task.Run(() => _setLogCallback(DevicePid, _logCallback)).ConfigureAwait(false);
    }

    /// <summary>
    /// Called by the library. It copies exactly 8 bytes from the native buffer into a fresh array,
    /// so the handler never reads the native pointer. The returned task is discarded, so control
    /// goes back to the library at once, and exceptions from that task are not observed here. With
    /// no handler set, the event is dropped.
    /// </summary>
    private unsafe void HotKeyFunctionCallbackDelegate(int pid, byte* info)
    {
        if (_hotkeyCallbackFunc != null)
        {
            byte[] data = new byte[8];
            Marshal.Copy((IntPtr)info, data, 0, 8);
            _ = _hotkeyCallbackFunc(pid, data);
        }
    }

    /// <summary>
    /// The message is marshalled from an ANSI string, and pid, message and length are forwarded
    /// unchanged. With no handler set, the message is dropped.
    /// </summary>
    private void LoggingCallbackDelegate(int pid, [MarshalAs(UnmanagedType.LPStr)] string message, int len)
    {
        if (_loggingCallbackAction != null)
        {
            _loggingCallbackAction(pid, message, len);
        }
    }

    /// <summary>
    /// Switches the device between direct LED control and its stored effects, with no profile
    /// number, and returns the native result.
    /// </summary>
    public async Task<bool> SetLedDirectControl(bool enable)
    {
        if (_setLedDirectControl == null)
        {
            throw new NotImplementedException("This Function was not loaded");
        }

        return await Task.Run(() => _setLedDirectControl(
            DevicePid,
            enable));
    }

    public async Task<int> GetToneVolume()
    {
        if (_getToneVolume == null)
        {
            throw new NotImplementedException("This Function was not loaded");
        }

        return await Task.Run(() => _getToneVolume(
            DevicePid));
    }

    public async Task<bool> SetToneVolume(int toneVolume)
    {
        if (_setToneVolume == null)
        {
            throw new NotImplementedException("This Function was not loaded");
        }

        return await Task.Run(() => _setToneVolume(
            DevicePid,
            toneVolume));
    }

    /// <summary>
    /// Sends the shutdown delay in seconds for this device without a profile number or any range
    /// check.
    /// </summary>
    public async Task<bool> SetAutoShutdown(int secs)
    {
        if (_setAutoShutdown == null)
        {
            throw new NotImplementedException("This Function was not loaded");
        }

        return await Task.Run(() => _setAutoShutdown(
            DevicePid,
            secs));
    }

    public async Task<bool> SetMicMonitorEncoder(bool enable)
    {
        if (_setMicMonitorEnabled == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() => _setMicMonitorEnabled(
            DevicePid,
            enable));
    }

    /// <summary>
    /// An empty array logs and returns false. Otherwise the array goes to the library as a pointer
    /// for the current profile, and no length is passed with it.
    /// </summary>
    public async Task<bool> SetYAxisDpiForAllLevels(int[] dpis)
    {
        if (_setYAxisDpiForAllLevels == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        if (dpis.Length == 0)
        {
            _logger.LogError("dpi array can't be empty");
            return false;
        }

        return await Task.Run(() =>
        {
            var profileNum = _getCurrentProfile(DevicePid);

            return _setYAxisDpiForAllLevels(
            DevicePid,
            profileNum,
            this.GetPointerFromArray(dpis));
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Same as SetYAxisDpiForAllLevels, for the X axis: an empty array returns false, and the
    /// profile is read inside the worker.
    /// </summary>
    public async Task<bool> SetXAxisDpiForAllLevels(int[] dpis)
    {
        if (_setXAxisDpiForAllLevels == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        if (dpis.Length == 0)
        {
            _logger.LogError("dpi array can't be empty");
            return false;
        }

        return await Task.Run(() =>
        {
            var profileNum = _getCurrentProfile(DevicePid);

            return _setXAxisDpiForAllLevels(
            DevicePid,
            profileNum,
            this.GetPointerFromArray(dpis));
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Each of the four channel arrays must be non-empty, or the method logs and returns false.
    /// They are passed as four separate pointers in r, g, b, a order, with no count, for the
    /// current profile.
    /// </summary>
    public async Task<bool> SetLedData(byte[] r, byte[] g, byte[] b, byte[] a)
    {
        if (_setLedData == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        if (r.Length == 0 || b.Length == 0 || g.Length == 0 || a.Length == 0)
        {
            _logger.LogError("No led array can be empty");
            return false;
        }

        return await Task.Run(() =>
        {
            var profileNum = _getCurrentProfile(DevicePid);

            return _setLedData(
            DevicePid,
            profileNum,
            this.GetPointerFromArray(r),
            this.GetPointerFromArray(g),
            this.GetPointerFromArray(b),
            this.GetPointerFromArray(a));
        });
    }

    /// <summary>
    /// Zero LEDs returns an empty list without a native call. Otherwise four zeroed buffers of
    /// numberOfLeds bytes are handed to the library to fill, and one Color is built per index from
    /// element i of each buffer. A negative count throws when the buffers are created.
    /// </summary>
    public async Task<List<Color>> GetLedData(int numberOfLeds)
    {
        if (_getLedData == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        if (numberOfLeds == 0)
        {
            return new List<Color>();
        }

        return await Task.Run(() =>
        {
            var arrayA = new byte[numberOfLeds];
            var arrayR = new byte[numberOfLeds];
            var arrayG = new byte[numberOfLeds];
            var arrayB = new byte[numberOfLeds];

            var profileNum = _getCurrentProfile(DevicePid);

            // The buffers go to the native function in A, B, G, R order, and that position decides
            // which channel the library writes into each array.
            _getLedData(
            DevicePid,
            profileNum,
            this.GetPointerFromArray(arrayA),
            this.GetPointerFromArray(arrayB),
            this.GetPointerFromArray(arrayG),
            this.GetPointerFromArray(arrayR));

            var resultList = new List<Color>();

            for (int i = 0; i < numberOfLeds; i++)
            {
                // Color.FromArgb takes alpha, red, green and blue in that order, so the argument
                // positions here decide which buffer lands in which channel of the Color.
                resultList.Add(Color.FromArgb(arrayR[i], arrayA[i], arrayB[i], arrayG[i]));
            }

            return resultList;
        });
    }

    /// <summary>
    /// Allocates NumDpiLevels ints, which is five, for the library to fill for the current profile,
    /// and returns that array. The result always has five entries.
    /// </summary>
    public async Task<int[]> GetYAxisDpiForAllLevels()
    {
        if (_getYAxisDpiForAllLevels == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() =>
        {
            var result = new int[NumDpiLevels];
            var profileNum = _getCurrentProfile(DevicePid);

            _getYAxisDpiForAllLevels(
            DevicePid,
            profileNum,
            this.GetPointerFromArray(ref result));

            return result;
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Same as GetYAxisDpiForAllLevels, for the X axis.
    /// </summary>
    public async Task<int[]> GetXAxisDpiForAllLevels()
    {
        if (_getXAxisDpiForAllLevels == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        return await Task.Run(() =>
        {
            var result = new int[NumDpiLevels];
            var profileNum = _getCurrentProfile(DevicePid);

            _getXAxisDpiForAllLevels(
            DevicePid,
            profileNum,
            this.GetPointerFromArray(ref result));

            return result;
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Sends the led data to the device.
    /// </summary>
    /// <param name="colorData">Red, Green, Blue, Yellow</param>
    /// <returns>True if success</returns>
    /// <exception cref="NotImplementedException"></exception>
    public async Task<bool> UpdateLed(byte[] colorData)
    {
        if (_updateLed == null)
        {
            throw new NotImplementedException("This function was not loaded");
        }

        // Only emptiness is checked. The array goes to the library as a single pointer, with no
        // length and no profile number.
        if (colorData.Length == 0)
        {
            _logger.LogError("ColorData array can't be emtpy");
            return false;
        }

        return await Task.Run(() => _updateLed(
            DevicePid,
            this.GetPointerFromArray(colorData))).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns the native integer result, or 0 without calling the library when macroData is empty.
    /// The profile is read inside the worker, and the name string is converted by the delegate's
    /// own marshalling.
    /// </summary>
    public async Task<int> SetMacro(byte keyNo, ButtonLayers layer, byte macroType, byte activate, string name, ushort loopCount, ushort keyInfoCount, byte timeBase, byte[] macroData)
    {
        if (_setMacro == null)
        {
            throw new NotImplementedException("this function was not loaded");
        }

        if (macroData.Length == 0)
        {
            _logger.LogError("macroData array can't be emtpy");
            return 0;
        }

        return await Task.Run(() =>
        {
            var profileNum = _getCurrentProfile(DevicePid);

            return _setMacro(
            DevicePid,
            profileNum,
            keyNo,
            (byte)layer,
            macroType,
            activate,
            name,
            loopCount,
            keyInfoCount,
            timeBase,
            this.GetPointerFromArray(macroData));
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Fully synchronous. It preallocates a 12 * 1024 = 12288-byte macro buffer and a 36 + 36 =
    /// 72-char name buffer for the library to fill, and it always returns the whole 12288-byte
    /// buffer, however much the library wrote.
    /// </summary>
    public int GetMacro(byte keyNo, ButtonLayers layer, out byte macroType, out byte activate, out string name, out ushort loopCount, out ushort keyInfoCount, out byte timeBase, out byte[] macroData)
    {
        if (_getMacro == null)
        {
            throw new NotImplementedException("this function was not loaded");
        }

        var profileNum = _getCurrentProfile(DevicePid);

        byte macroTypeResult = 0;
        byte activateResult = 0;
        byte timeBaseResult = 0;
        ushort loopCountResult = 0;
        ushort keyInfoCountResult = 0;
        var macroDataResult = new byte[12 * 1024];
        var sb = new StringBuilder();
        var nameResult = new char[36 + 36];

        var id = _getMacro(
            DevicePid,
            profileNum,
            keyNo,
            (byte)layer,
            out macroTypeResult,
            out activateResult,
            nameResult,
            out loopCountResult,
            out keyInfoCountResult,
            out timeBaseResult,
            macroDataResult);

        macroType = macroTypeResult;
        activate = activateResult;
        timeBase = timeBaseResult;
        loopCount = loopCountResult;
        keyInfoCount = keyInfoCountResult;
        macroData = macroDataResult;
        sb.Append(nameResult);
        name = sb.ToString();
        // The name is cut at the first NUL. If the library writes nothing, the zeroed buffer gives
        // an empty string; "Macro1" followed by NULs gives "Macro1". A buffer with no NUL makes
        // IndexOf return -1, and Substring then throws ArgumentOutOfRangeException.
        name = name.Substring(0, name.IndexOf('\0'));

        return id;
    }

    /// <summary>
    /// Updates this device from a folder only: the binary file argument is passed on as an empty
    /// string.
    /// </summary>
    public bool StartFirmwareUpdate(string folderPath, Action<int, FirmwareUpdateState, FirmwareUpdateResult, int> updateStatus)
    {
        return this.StartFirmwareUpdate(PidConverter.PidIntToString(DevicePid, true), string.Empty, folderPath, updateStatus);
    }

    /// <summary>
    /// Same as above, but with an explicit binary file name alongside the folder.
    /// </summary>
    public bool StartFirmwareUpdate(string binaryFile, string folderPath, Action<int, FirmwareUpdateState, FirmwareUpdateResult, int> updateStatus)
    {
        return this.StartFirmwareUpdate(PidConverter.PidIntToString(DevicePid, true), binaryFile, folderPath, updateStatus);
    }

    /// <summary>
    /// The pid arrives as a string and is converted back to an int, so the overloads above
    /// round-trip DevicePid through PidConverter. The flag and the callback field are set before
    /// the native start, so they are already in place if the library reports during that call. The
    /// returned bool is the native start result, not the outcome of the update.
    /// </summary>
    public bool StartFirmwareUpdate(string pid, string binaryFile, string folderPath, Action<int, FirmwareUpdateState, FirmwareUpdateResult, int> updateStatus)
    {
        _logger.LogInformation($"StartFirmwareUpdate for {pid}. File: {binaryFile} | Folder: {folderPath}");

        _isUpdatingFirmware = true;
        _fwUpdateCallbackAction = updateStatus;

        _firmwareUpdateCallback = FirmwareUpdateStatusCallback;

        return _startFwUpdate(
            PidConverter.PidStringToInt(pid),
            binaryFile,
            folderPath,
            _firmwareUpdateCallback);
    }

    /// <summary>
    /// Translates the native status and result pair. Status 0 reports Running and passes the raw
    /// result as the last argument. Status 1 clears the update flag and maps result 1 to
    /// Completed/Success, results up to 17 to Fail with the result cast, and anything above 17 to
    /// Completed/Progress; for example, status 1 with result 5 gives Fail, (FirmwareUpdateResult)5,
    /// 100. Any other status clears the flag and reports Unknown.
    /// </summary>
    private void FirmwareUpdateStatusCallback(int pid, int status, int result)
    {
        //0-Running  1-Done   other-Fail

        if (status == 0)
        {
            _fwUpdateCallbackAction(pid, FirmwareUpdateState.Running, FirmwareUpdateResult.None, result);
        }
        else if (status == 1)
        {
            // The flag is cleared before the handler runs, so GetFirmwareVersion and Dispose
            // behave normally for any call made from here on, including calls from the handler.
            _isUpdatingFirmware = false;

            //Success
            if (result == 1)
            {
                _fwUpdateCallbackAction(pid, FirmwareUpdateState.Completed, FirmwareUpdateResult.Success, 100);
            }
            //Defined Code
            else if (result <= 17)
            {
                // Every result up to 17 except 1, including 0 and negative values, reaches this
                // line and is cast directly to FirmwareUpdateResult.
                _fwUpdateCallbackAction(pid, FirmwareUpdateState.Fail, (FirmwareUpdateResult)result, 100);
            }
            //Progress
            else
            {
                _fwUpdateCallbackAction(pid, FirmwareUpdateState.Completed, FirmwareUpdateResult.Progress, result);
            }
        }
        //Fail
        else
        {
            _isUpdatingFirmware = false;
            // The raw result is both cast to FirmwareUpdateResult and passed as the last argument,
            // so the handler sees the native code in both places.
            _fwUpdateCallbackAction(pid, FirmwareUpdateState.Unknown, (FirmwareUpdateResult)result, result);
        }
    }

    #endregion
    #region PrivateMethods
    /// <summary>
    /// Resolves the folder, checks that the file exists, then loads it. Every failure throws, so
    /// when the method returns, the result is true.
    /// </summary>
    private bool LoadLibrary(string dllName, string rootPath = null)
    {
        if (_initialized)
        {
            return true;
        }

        this.DllName = dllName;

        if (rootPath is null)
        {
            var callingAssemblyLocation = Assembly.GetAssembly(this.GetType()).Location;
            var assemblyFileInfo = new DirectoryInfo(callingAssemblyLocation);
            // Each Parent step goes up one level, so for root\a\b\c\d\e\f\App.dll the first Parent
            // is root\a\b\c\d\e\f and the seventh is root. The default root is therefore six
            // folders above the assembly's own folder.
            rootPath = assemblyFileInfo.Parent.Parent.Parent.Parent.Parent.Parent.Parent.FullName;
        }

        _rootPath = rootPath;

        var fullPath = Path.Combine(_rootPath, this.DllName);

        // The existence check comes first, so a missing file reports its full path as
        // DllNotFoundException instead of a Win32 load error.
        if (!File.Exists(fullPath))
        {
            throw new DllNotFoundException(fullPath + " not found");
        }

        _dllPtr = Kernel32.LoadLibrary(fullPath);

        if (_dllPtr == IntPtr.Zero)
        {
            var err = Marshal.GetLastWin32Error();
            // Error 193 gets a message pointing at an x64 architecture mismatch, as the text says.
            // Every other code is reported as it is.
            if (err == 193)
            {
                throw new FileLoadException($"Could not load {fullPath} Errorcode: {err} make sure the Architecture of the Project matches the Architecture of the Dll (x64)");
            }
            throw new FileLoadException($"Could not load {fullPath} Errorcode: {err}");
        }

        return _dllPtr != IntPtr.Zero;
    }

    /// <summary>
    /// Binds all exports in one pass. An export missing from the library leaves its field null
    /// instead of failing the load, so a partial library still loads, and only the affected
    /// wrappers throw when they are called.
    /// </summary>
    private void LoadMethods()
    {
        if (_initialized)
        {
            return;
        }

        if (_dllPtr == IntPtr.Zero)
        {
            throw new Exception("Library not loaded yet");
        }

        _setYAxisDpiForAllLevels = this.GetDelegate<Signatures.SetYAxisDpiForAllLevels>();
        _setXAxisDpiForAllLevels = this.GetDelegate<Signatures.SetXAxisDpiForAllLevels>();
        _setLedData = this.GetDelegate<Signatures.SetLedData>();
        _calibrateLod = this.GetDelegate<Signatures.CalibrateLod>();
        _getYAxisDpiForAllLevels = this.GetDelegate<Signatures.GetYAxisDpiForAllLevels>();
        _getXAxisDpiForAllLevels = this.GetDelegate<Signatures.GetXAxisDpiForAllLevels>();
        _setMacro = this.GetDelegate<Signatures.SetMacro>();
        _getMacro = this.GetDelegate<Signatures.GetMacro>();
        _initializeDevice = this.GetDelegate<Signatures.InitializeDevice>();
        _onDeviceConnected = this.GetDelegate<Signatures.OnDeviceConnected>();
        _setBatchEnable = this.GetDelegate<Signatures.SetBatchEnable>();
        _apply = this.GetDelegate<Signatures.Apply>();
        // Named explicitly with nameof, which yields the same name GetDelegate would derive from
        // the type anyway.
        _getCurrentProfile = this.GetDelegate<Signatures.GetCurrentProfile>(nameof(GetCurrentProfile));
        _getProfileCount = this.GetDelegate<Signatures.GetProfileCount>();
        _getBattery = this.GetDelegate<Signatures.GetBattery>();
        _isCableConnected = this.GetDelegate<Signatures.IsCableConnected>();
        _isInCharging = this.GetDelegate<Signatures.IsInCharging>();
        _setKeyData = this.GetDelegate<Signatures.SetKeyData>();
        _getKeyData = this.GetDelegate<Signatures.GetKeyData>();
        _setShortCut = this.GetDelegate<Signatures.SetShortCut>();
        _getShortCut = this.GetDelegate<Signatures.GetShortCut>();
        _setRemap = this.GetDelegate<Signatures.SetRemap>();
        _getRemap = this.GetDelegate<Signatures.GetRemap>();
        _setAllRemap = this.GetDelegate<Signatures.SetAllRemap>();
        _getAllRemap = this.GetDelegate<Signatures.GetAllRemap>();
        _getAllKeyData = this.GetDelegate<Signatures.GetAllKeyData>();
        _setFunctionCallback = this.GetDelegate<Signatures.SetFunctionCallBack>();
        _getFirmwareVersion = this.GetDelegate<Signatures.GetFirmwareVersion>();
        _setDpiLevelEnable = this.GetDelegate<Signatures.SetDpiLevelEnable>();
        _setUniqueId = this.GetDelegate<Signatures.SetUniqueID>();
        _setYAxisDpiForLevel = this.GetDelegate<Signatures.SetYAxisDpiForLevel>();
        _setXAxisDpiForLevel = this.GetDelegate<Signatures.SetXAxisDpiForLevel>();
        _setDpiLevel = this.GetDelegate<Signatures.SetDpiLevel>();
        _setPollingRate = this.GetDelegate<Signatures.SetPollingRate>();
        _setLod = this.GetDelegate<Signatures.SetLod>("SetDCU");    //Imported "SetLod" has this name.
        _setLedTimeout = this.GetDelegate<Signatures.SetLedTimeout>();
        _setAngleSnapping = this.GetDelegate<Signatures.SetAngleSnapping>();
        _setZeroDebounce = this.GetDelegate<Signatures.SetZeroDebounce>();
        _setLightEffect = this.GetDelegate<Signatures.SetLightEffect>();
        _setLightSpeed = this.GetDelegate<Signatures.SetLightSpeed>();
        _setLightBrightness = this.GetDelegate<Signatures.SetLightBrightness>();
        _setSingleLedData = this.GetDelegate<Signatures.SetSingleLedData>();
        _setConfigurationVersion = this.GetDelegate<Signatures.SetConfigurationVersion>();
        _reset = this.GetDelegate<Signatures.Reset>();
        _getUniqueId = this.GetDelegate<Signatures.GetUniqueID>();
        _getDeviceStatus = this.GetDelegate<Signatures.GetDeviceStatus>();
        _getYAxisDpiForLevel = this.GetDelegate<Signatures.GetYAxisDpiForLevel>();
        _getXAxisDpiForLevel = this.GetDelegate<Signatures.GetXAxisDpiForLevel>();
        _getDpiLevel = this.GetDelegate<Signatures.GetDpiLevel>();
        _getPollingRate = this.GetDelegate<Signatures.GetPollingRate>();
        _getLedTimeout = this.GetDelegate<Signatures.GetLedTimeout>();
        _getLedTimeoutEffect = this.GetDelegate<Signatures.GetLedTimeoutEffect>();
        _getLod = this.GetDelegate<Signatures.GetLod>("GetDCU");                    //Imported "GetLod" has this name.
        _getAngleSnapping = this.GetDelegate<Signatures.GetAngleSnapping>();
        _getZeroDebounce = this.GetDelegate<Signatures.GetZeroDebounce>();
        _getLedData = this.GetDelegate<Signatures.GetLedData>();
        _getLightEffect = this.GetDelegate<Signatures.GetLightEffect>();
        _getLightSpeed = this.GetDelegate<Signatures.GetLightSpeed>();
        _getLightBrightness = this.GetDelegate<Signatures.GetLightBrightness>();
        _getConfigurationVersion = this.GetDelegate<Signatures.GetConfigurationVersion>();
        _onDeviceDisconnected = this.GetDelegate<Signatures.OnDeviceDisconnected>();
        _setLedDirectControl = this.GetDelegate<Signatures.SetLedDirectControl>();
        _updateLed = this.GetDelegate<Signatures.UpdateLed>();
        _setAutoShutdown = this.GetDelegate<Signatures.SetAutoShutdown>();
        _getToneVolume = this.GetDelegate<Signatures.GetToneVolume>();
        _setToneVolume = this.GetDelegate<Signatures.SetToneVolume>();
        _startFwUpdate = this.GetDelegate<Signatures.StartFWUpdate>();
        _setMicMonitorEnabled = this.GetDelegate<Signatures.SetMicMonitorEncoderEnable>();
        _setLogCallback = this.GetDelegate<Signatures.SetLogCallBack>();
        _setCurrentProfile = this.GetDelegate<Signatures.SetCurrentProfile>();
        _notImplemented = this.GetDelegate<Signatures.NotImplemented>();
    }

    /// <summary>
    /// Looks up an export by name and wraps it in a delegate of type T. Without an explicit name,
    /// the name is taken from the type's full name: "...Signatures+SetMacro" split at '+' gives
    /// "SetMacro", so T has to be a nested type. A missing export returns null.
    /// </summary>
    private T GetDelegate<T>(string functionName = null) where T : Delegate
    {
        string functionNameToSearch = functionName;
        var t = typeof(T);
        if (functionName == null)
        {
            functionNameToSearch = t.ToString().Split("+")[1];
        }

        // Uses the handle stored by LoadLibrary, so LoadMethods checks that it is non-zero before
        // any lookup.
        var funcPtr = Kernel32.GetProcAddress(_dllPtr, functionNameToSearch);
        if (funcPtr != IntPtr.Zero)
        {
            var func = Marshal.GetDelegateForFunctionPointer(funcPtr, t);

            return (T)(object)func;
        }

        return default;
    }
    #endregion

    #region PointerHelper

    /// <summary>
    /// Copies the string into a new char array and returns the pointer that the array helper
    /// produces for it. The string itself is left untouched.
    /// </summary>
    private unsafe char* GetPointerFromString(string str)
    {
        var charArray = str.ToCharArray();

        return GetPointerFromArray(charArray);
    }

    /// <summary>
    /// After the helper runs, str is rebuilt from the char array, so the caller's variable is
    /// replaced by a new string holding the array's contents at that moment.
    /// </summary>
    private unsafe char* GetPointerFromString(ref string str)
    {
        var charArray = str.ToCharArray();

        var charPointer = GetPointerFromArray(ref charArray);

        str = new string(charArray);

        return charPointer;
    }
    #endregion
}
