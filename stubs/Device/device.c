/* Stand-in for a device's platform library (the per-device DLL FirmwareCommunication loads), because the real one is Windows-only and talks to real hardware: it keeps every value it is given per device and profile and returns it, and RaiseDeviceCallback lets a test or a run raise the device's 8-byte callback. */

/*
 * Shapes follow 008 Firmware/Signatures.cs (Cdecl). bool there is the four-byte BOOL of the
 * default marshalling, so it is an int here; byte is unsigned char, ushort unsigned short, uint
 * unsigned int; strings are char* (ANSI, UTF-8 on Linux).
 *
 * Devices are known by pid (see the models table: the LED count must match the Aimo LED positions
 * of the device's metadata file, the key count half its Buttons). Each device has profile_count
 * profiles; per-profile settings are stored per profile, the others per device. All state lives
 * in memory for the life of the process (the library is linked with -z nodelete, so FreeLibrary
 * keeps it, as a device keeps its settings while the program closes and reopens it).
 */

#include <pthread.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

typedef int BOOL;

#define MAX_DEVICES 16
#define MAX_PROFILES 8
#define DPI_LEVELS 5
#define MAX_LEDS 128
#define LAYERS 4
#define MAX_KEYS 256
#define MACRO_NAME_SIZE 72
#define MACRO_DATA_SIZE (12 * 1024)
#define MACRO_ACTION_SIZE 6
#define INFO_SIZE 8

/* Type byte (bits 24-31) of a key's function code, as the programs read key data back. */
#define KEY_TYPE_SHORTCUT 0x06
#define KEY_TYPE_MACRO 0x07

/* Firmware update report: status 0 = running (result = progress), 1 = done (result 1 = success). */
#define UPDATE_RUNNING 0
#define UPDATE_DONE 1
#define UPDATE_SUCCESS 1

typedef void (*hotkey_callback)(int pid, const unsigned char *info);
typedef void (*log_callback)(int pid, const char *message, int len);
typedef void (*progress_callback)(int pid, int status, int result);

typedef struct
{
    int pid;
    int led_count;
    int key_count;
} device_model;

/* The stand-in devices: 3a56 a keyboard, 3a3a a mouse (see their Device_*.json). */
static const device_model models[] = {
    {0x3a56, 24, 104},
    {0x3a3a, 4, 8},
};

typedef struct
{
    int effect;
    int speed;
    int brightness;
    unsigned char r[MAX_LEDS], g[MAX_LEDS], b[MAX_LEDS], a[MAX_LEDS];
} light_state;

typedef struct
{
    unsigned char type;
    unsigned char activate;
    unsigned char time_base;
    unsigned short loop_count;
    unsigned short key_info_count;
    char name[MACRO_NAME_SIZE];
    unsigned char data[MACRO_DATA_SIZE];
} macro_state;

typedef struct
{
    int dpi_x[DPI_LEVELS], dpi_y[DPI_LEVELS], dpi_enabled[DPI_LEVELS];
    int dpi_level;
    int polling_rate;
    int angle_snapping;
    int led_timeout_effect;
    int led_timeout;
    light_state light;
    unsigned int keys[LAYERS][MAX_KEYS];
    unsigned char remaps[LAYERS][MAX_KEYS];
    macro_state *macros[LAYERS][MAX_KEYS];
} profile_state;

typedef struct
{
    device_model model;
    int connected;
    int initialized;
    int status;
    int battery;
    int cable_connected;
    int charging;
    int firmware_version;
    int updating;
    int current_profile;
    int profile_count;
    int unique_id;
    int configuration_version;
    int lod;
    int debounce;
    int tone_volume;
    int auto_shutdown;
    int mic_monitor_encoder;
    int direct_control;
    unsigned char direct_rgb[MAX_LEDS * 3];
    /* In batch mode light changes go to pending and reach the profiles with Apply. */
    int batch;
    light_state pending[MAX_PROFILES];
    profile_state profiles[MAX_PROFILES];
    /* What GetAllKeyData/GetAllRemap hand out: the library's own arrays, filled per call. */
    int key_data_out[LAYERS][MAX_KEYS];
    int remap_out[LAYERS][MAX_KEYS];
    hotkey_callback on_function;
    log_callback on_log;
} device_state;

static pthread_mutex_t state_lock = PTHREAD_MUTEX_INITIALIZER;
static device_state *devices[MAX_DEVICES];

static const int default_dpis[DPI_LEVELS] = {400, 800, 1600, 3200, 6400};

/* Factory settings: everything but the connection and the callbacks. */
static void reset_settings(device_state *d)
{
    int p, l, k, i;

    d->status = 1;
    d->battery = 80;
    d->cable_connected = 1;
    d->charging = 0;
    d->firmware_version = 100;
    d->current_profile = 0;
    d->profile_count = 5;
    d->unique_id = 0;
    d->configuration_version = 0;
    d->lod = 1;
    d->debounce = 10;
    d->tone_volume = 50;
    d->auto_shutdown = 0;
    d->mic_monitor_encoder = 1;
    d->direct_control = 0;
    memset(d->direct_rgb, 0, sizeof(d->direct_rgb));
    d->batch = 0;

    for (p = 0; p < MAX_PROFILES; p++)
    {
        profile_state *ps = &d->profiles[p];
        for (i = 0; i < DPI_LEVELS; i++)
        {
            ps->dpi_x[i] = default_dpis[i];
            ps->dpi_y[i] = default_dpis[i];
            ps->dpi_enabled[i] = 1;
        }
        ps->dpi_level = 1;
        ps->polling_rate = 1000;
        ps->angle_snapping = 0;
        ps->led_timeout_effect = 0;
        ps->led_timeout = 0;
        ps->light.effect = 1;
        ps->light.speed = 6;
        ps->light.brightness = 255;
        memset(ps->light.r, 255, sizeof(ps->light.r));
        memset(ps->light.g, 255, sizeof(ps->light.g));
        memset(ps->light.b, 255, sizeof(ps->light.b));
        memset(ps->light.a, 255, sizeof(ps->light.a));
        memset(ps->keys, 0, sizeof(ps->keys));
        memset(ps->remaps, 0, sizeof(ps->remaps));
        for (l = 0; l < LAYERS; l++)
        {
            for (k = 0; k < MAX_KEYS; k++)
            {
                free(ps->macros[l][k]);
                ps->macros[l][k] = NULL;
            }
        }
    }
}

/* The device with this pid, created on first use; NULL for a pid this library does not drive.
   The caller holds state_lock. */
static device_state *find_device(int pid)
{
    size_t m;
    int i;

    for (i = 0; i < MAX_DEVICES; i++)
    {
        if (devices[i] != NULL && devices[i]->model.pid == pid)
        {
            return devices[i];
        }
    }

    for (m = 0; m < sizeof(models) / sizeof(models[0]); m++)
    {
        if (models[m].pid != pid)
        {
            continue;
        }
        for (i = 0; i < MAX_DEVICES; i++)
        {
            if (devices[i] == NULL)
            {
                device_state *d = calloc(1, sizeof(device_state));
                if (d == NULL)
                {
                    return NULL;
                }
                d->model = models[m];
                reset_settings(d);
                devices[i] = d;
                return d;
            }
        }
    }

    return NULL;
}

/* The profile, or NULL when the device has no such profile. The caller holds state_lock. */
static profile_state *find_profile(device_state *d, int profile)
{
    if (d == NULL || profile < 0 || profile >= d->profile_count || profile >= MAX_PROFILES)
    {
        return NULL;
    }
    return &d->profiles[profile];
}

/* Where a light change of this profile goes: pending in batch mode, the profile otherwise. */
static light_state *light_to_change(device_state *d, int profile)
{
    return d->batch ? &d->pending[profile] : &d->profiles[profile].light;
}

static int valid_key(device_state *d, int key, int layer)
{
    return key >= 0 && key < d->model.key_count && key < MAX_KEYS && layer >= 0 && layer < LAYERS;
}

/* Sends a line to the log callback the program set, outside the lock. */
static void log_message(int pid, const char *format, ...)
{
    char message[256];
    log_callback callback;
    device_state *d;
    va_list args;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    callback = d != NULL ? d->on_log : NULL;
    pthread_mutex_unlock(&state_lock);

    if (callback == NULL)
    {
        return;
    }

    va_start(args, format);
    vsnprintf(message, sizeof(message), format, args);
    va_end(args);
    callback(pid, message, (int)strlen(message));
}

/* Helpers for the many exports that read or write one int under the lock. */
#define DEVICE_GET(field, missing)                         \
    int value = (missing);                                 \
    device_state *d;                                       \
    pthread_mutex_lock(&state_lock);                       \
    d = find_device(pid);                                  \
    if (d != NULL)                                         \
    {                                                      \
        value = d->field;                                  \
    }                                                      \
    pthread_mutex_unlock(&state_lock);                     \
    return value;

#define DEVICE_SET(field, new_value)                       \
    BOOL ok = 0;                                           \
    device_state *d;                                       \
    pthread_mutex_lock(&state_lock);                       \
    d = find_device(pid);                                  \
    if (d != NULL)                                         \
    {                                                      \
        d->field = (new_value);                            \
        ok = 1;                                            \
    }                                                      \
    pthread_mutex_unlock(&state_lock);                     \
    return ok;

#define PROFILE_GET(field, missing)                        \
    int value = (missing);                                 \
    profile_state *ps;                                     \
    pthread_mutex_lock(&state_lock);                       \
    ps = find_profile(find_device(pid), profile);          \
    if (ps != NULL)                                        \
    {                                                      \
        value = ps->field;                                 \
    }                                                      \
    pthread_mutex_unlock(&state_lock);                     \
    return value;

#define PROFILE_SET(field, new_value)                      \
    BOOL ok = 0;                                           \
    profile_state *ps;                                     \
    pthread_mutex_lock(&state_lock);                       \
    ps = find_profile(find_device(pid), profile);          \
    if (ps != NULL)                                        \
    {                                                      \
        ps->field = (new_value);                           \
        ok = 1;                                            \
    }                                                      \
    pthread_mutex_unlock(&state_lock);                     \
    return ok;

/* ---- Connection ---- */

EXPORT BOOL OnDeviceConnected(int pid)
{
    BOOL ok = 0;
    device_state *d;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    if (d != NULL)
    {
        d->connected = 1;
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);

    log_message(pid, "OnDeviceConnected %04x: %s", pid, ok ? "connected" : "unknown device");
    return ok;
}

/* Succeeds only on a connected device. */
EXPORT BOOL InitializeDevice(int pid)
{
    BOOL ok = 0;
    device_state *d;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    if (d != NULL && d->connected)
    {
        d->initialized = 1;
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);

    log_message(pid, "InitializeDevice %04x: %s", pid, ok ? "initialized" : "not connected");
    return ok;
}

/* The program closes the device: the library stops calling its callbacks, whose code the
   program may free now. */
EXPORT void OnDeviceDisconnected(int pid)
{
    device_state *d;

    log_message(pid, "OnDeviceDisconnected %04x", pid);

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    if (d != NULL)
    {
        d->connected = 0;
        d->initialized = 0;
        d->direct_control = 0;
        d->batch = 0;
        d->on_function = NULL;
        d->on_log = NULL;
    }
    pthread_mutex_unlock(&state_lock);
}

EXPORT int GetDeviceStatus(int pid) { DEVICE_GET(status, 0) }

EXPORT int GetBattery(int pid) { DEVICE_GET(battery, 0) }

EXPORT BOOL IsCableConnected(int pid) { DEVICE_GET(cable_connected, 0) }

EXPORT BOOL IsInCharging(int pid) { DEVICE_GET(charging, 0) }

EXPORT int GetFirmwareVersion(int pid) { DEVICE_GET(firmware_version, 0) }

EXPORT BOOL SetUniqueID(int pid, int id) { DEVICE_SET(unique_id, id) }

EXPORT int GetUniqueID(int pid) { DEVICE_GET(unique_id, 0) }

EXPORT BOOL SetConfigurationVersion(int pid, int version) { DEVICE_SET(configuration_version, version) }

EXPORT int GetConfigurationVersion(int pid) { DEVICE_GET(configuration_version, 0) }

/* Back to factory settings; the connection and the callbacks stay. */
EXPORT BOOL Reset(int pid)
{
    BOOL ok = 0;
    device_state *d;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    if (d != NULL)
    {
        reset_settings(d);
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);

    log_message(pid, "Reset %04x", pid);
    return ok;
}

/* An export the library carries without a function behind it. */
EXPORT int NotImplemented(int pid)
{
    (void)pid;
    return 0;
}

/* ---- Callbacks ---- */

EXPORT void SetFunctionCallBack(int pid, hotkey_callback callback)
{
    device_state *d;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    if (d != NULL)
    {
        d->on_function = callback;
    }
    pthread_mutex_unlock(&state_lock);
}

EXPORT void SetLogCallBack(int pid, log_callback callback)
{
    device_state *d;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    if (d != NULL)
    {
        d->on_log = callback;
    }
    pthread_mutex_unlock(&state_lock);
}

/*
 * The one export of the stand-in's own: the device reports something through the 8-byte function
 * callback, as a button press, a wheel turn or a switch on the device would. What the report says
 * the device changed is kept first (03 xx 20|01 p: current profile p; 03 xx B0 l: DPI level l of
 * the current profile; E6 xx 04 xx c: device status c), so the getters agree with it. Returns
 * false when the pid is unknown or no callback is set.
 */
EXPORT BOOL RaiseDeviceCallback(int pid, const unsigned char *info8)
{
    unsigned char info[INFO_SIZE];
    hotkey_callback callback = NULL;
    device_state *d;

    if (info8 == NULL)
    {
        return 0;
    }
    memcpy(info, info8, INFO_SIZE);

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    if (d != NULL)
    {
        if (info[0] == 0x03 && (info[2] == 0x20 || info[2] == 0x01) && info[3] < d->profile_count)
        {
            d->current_profile = info[3];
        }
        else if (info[0] == 0x03 && info[2] == 0xB0 && info[3] < DPI_LEVELS)
        {
            d->profiles[d->current_profile].dpi_level = info[3];
        }
        else if (info[0] == 0xE6 && info[2] == 0x04)
        {
            d->status = info[4];
        }
        callback = d->on_function;
    }
    pthread_mutex_unlock(&state_lock);

    if (callback == NULL)
    {
        return 0;
    }
    callback(pid, info);
    return 1;
}

/* ---- Profiles and batch mode ---- */

EXPORT int GetCurrentProfile(int pid) { DEVICE_GET(current_profile, 0) }

EXPORT int GetProfileCount(int pid) { DEVICE_GET(profile_count, 0) }

EXPORT BOOL SetCurrentProfile(int pid, int profile)
{
    BOOL ok = 0;
    device_state *d;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    if (find_profile(d, profile) != NULL)
    {
        d->current_profile = profile;
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

/* Turning batch mode on starts from the profiles' light settings; turning it off drops what was
   not applied. */
EXPORT BOOL SetBatchEnable(int pid, BOOL enable)
{
    BOOL ok = 0;
    device_state *d;
    int p;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    if (d != NULL)
    {
        if (enable && !d->batch)
        {
            for (p = 0; p < MAX_PROFILES; p++)
            {
                d->pending[p] = d->profiles[p].light;
            }
        }
        d->batch = enable ? 1 : 0;
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

/* Commits the light changes gathered in batch mode. */
EXPORT BOOL Apply(int pid)
{
    BOOL ok = 0;
    device_state *d;
    int p;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    if (d != NULL)
    {
        if (d->batch)
        {
            for (p = 0; p < MAX_PROFILES; p++)
            {
                d->profiles[p].light = d->pending[p];
            }
        }
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

/* ---- DPI, polling rate, lift-off distance, angle snapping, debounce ---- */

EXPORT BOOL SetXAxisDpiForLevel(int pid, int profile, int level, int dpi)
{
    BOOL ok = 0;
    profile_state *ps;

    pthread_mutex_lock(&state_lock);
    ps = find_profile(find_device(pid), profile);
    if (ps != NULL && level >= 0 && level < DPI_LEVELS)
    {
        ps->dpi_x[level] = dpi;
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

EXPORT BOOL SetYAxisDpiForLevel(int pid, int profile, int level, int dpi)
{
    BOOL ok = 0;
    profile_state *ps;

    pthread_mutex_lock(&state_lock);
    ps = find_profile(find_device(pid), profile);
    if (ps != NULL && level >= 0 && level < DPI_LEVELS)
    {
        ps->dpi_y[level] = dpi;
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

EXPORT int GetXAxisDpiForLevel(int pid, int profile, int level)
{
    int value = 0;
    profile_state *ps;

    pthread_mutex_lock(&state_lock);
    ps = find_profile(find_device(pid), profile);
    if (ps != NULL && level >= 0 && level < DPI_LEVELS)
    {
        value = ps->dpi_x[level];
    }
    pthread_mutex_unlock(&state_lock);
    return value;
}

EXPORT int GetYAxisDpiForLevel(int pid, int profile, int level)
{
    int value = 0;
    profile_state *ps;

    pthread_mutex_lock(&state_lock);
    ps = find_profile(find_device(pid), profile);
    if (ps != NULL && level >= 0 && level < DPI_LEVELS)
    {
        value = ps->dpi_y[level];
    }
    pthread_mutex_unlock(&state_lock);
    return value;
}

/* The all-level calls take and fill one int per DPI level (5). */
EXPORT BOOL SetXAxisDpiForAllLevels(int pid, int profile, const int *dpis)
{
    BOOL ok = 0;
    profile_state *ps;

    pthread_mutex_lock(&state_lock);
    ps = find_profile(find_device(pid), profile);
    if (ps != NULL && dpis != NULL)
    {
        memcpy(ps->dpi_x, dpis, sizeof(ps->dpi_x));
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

EXPORT BOOL SetYAxisDpiForAllLevels(int pid, int profile, const int *dpis)
{
    BOOL ok = 0;
    profile_state *ps;

    pthread_mutex_lock(&state_lock);
    ps = find_profile(find_device(pid), profile);
    if (ps != NULL && dpis != NULL)
    {
        memcpy(ps->dpi_y, dpis, sizeof(ps->dpi_y));
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

EXPORT BOOL GetXAxisDpiForAllLevels(int pid, int profile, int *dpis)
{
    BOOL ok = 0;
    profile_state *ps;

    pthread_mutex_lock(&state_lock);
    ps = find_profile(find_device(pid), profile);
    if (ps != NULL && dpis != NULL)
    {
        memcpy(dpis, ps->dpi_x, sizeof(ps->dpi_x));
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

EXPORT BOOL GetYAxisDpiForAllLevels(int pid, int profile, int *dpis)
{
    BOOL ok = 0;
    profile_state *ps;

    pthread_mutex_lock(&state_lock);
    ps = find_profile(find_device(pid), profile);
    if (ps != NULL && dpis != NULL)
    {
        memcpy(dpis, ps->dpi_y, sizeof(ps->dpi_y));
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

EXPORT BOOL SetDpiLevelEnable(int pid, int profile, int level, BOOL enable)
{
    BOOL ok = 0;
    profile_state *ps;

    pthread_mutex_lock(&state_lock);
    ps = find_profile(find_device(pid), profile);
    if (ps != NULL && level >= 0 && level < DPI_LEVELS)
    {
        ps->dpi_enabled[level] = enable ? 1 : 0;
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

EXPORT BOOL SetDpiLevel(int pid, int profile, int level)
{
    BOOL ok = 0;
    profile_state *ps;

    pthread_mutex_lock(&state_lock);
    ps = find_profile(find_device(pid), profile);
    if (ps != NULL && level >= 0 && level < DPI_LEVELS)
    {
        ps->dpi_level = level;
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

EXPORT int GetDpiLevel(int pid, int profile) { PROFILE_GET(dpi_level, 0) }

EXPORT BOOL SetPollingRate(int pid, int profile, int rate) { PROFILE_SET(polling_rate, rate) }

EXPORT int GetPollingRate(int pid, int profile) { PROFILE_GET(polling_rate, 0) }

EXPORT BOOL SetAngleSnapping(int pid, int profile, BOOL on) { PROFILE_SET(angle_snapping, on ? 1 : 0) }

EXPORT BOOL GetAngleSnapping(int pid, int profile) { PROFILE_GET(angle_snapping, 0) }

/* Exported for the program's SetLod/GetLod. */
EXPORT BOOL SetDCU(int pid, int level) { DEVICE_SET(lod, level) }

EXPORT int GetDCU(int pid) { DEVICE_GET(lod, 0) }

/* Lift-off calibration: reports that it is done at once. */
EXPORT BOOL CalibrateLod(int pid, progress_callback callback)
{
    BOOL known;

    pthread_mutex_lock(&state_lock);
    known = find_device(pid) != NULL;
    pthread_mutex_unlock(&state_lock);

    if (known && callback != NULL)
    {
        callback(pid, UPDATE_DONE, UPDATE_SUCCESS);
    }
    return known;
}

/* 0 = zero debounce on. */
EXPORT BOOL SetZeroDebounce(int pid, int debounce) { DEVICE_SET(debounce, debounce) }

EXPORT int GetZeroDebounce(int pid) { DEVICE_GET(debounce, 0) }

/* A light value goes to the profile, or, in batch mode, to what Apply commits. */
#define LIGHT_SET(field)                                   \
    BOOL ok = 0;                                           \
    device_state *d;                                       \
    pthread_mutex_lock(&state_lock);                       \
    d = find_device(pid);                                  \
    if (find_profile(d, profile) != NULL)                  \
    {                                                      \
        light_to_change(d, profile)->field = field;        \
        ok = 1;                                            \
    }                                                      \
    pthread_mutex_unlock(&state_lock);                     \
    return ok;

/* ---- Light ---- */

EXPORT BOOL SetLightEffect(int pid, int profile, int effect) { LIGHT_SET(effect) }

EXPORT BOOL SetLightSpeed(int pid, int profile, int speed) { LIGHT_SET(speed) }

EXPORT BOOL SetLightBrightness(int pid, int profile, int brightness) { LIGHT_SET(brightness) }

EXPORT int GetLightEffect(int pid, int profile) { PROFILE_GET(light.effect, 0) }

EXPORT int GetLightSpeed(int pid, int profile) { PROFILE_GET(light.speed, 0) }

EXPORT int GetLightBrightness(int pid, int profile) { PROFILE_GET(light.brightness, 0) }

/* One byte per LED in each channel, for the device's LED count. */
EXPORT BOOL SetLedData(int pid, int profile, const unsigned char *r, const unsigned char *g,
                       const unsigned char *b, const unsigned char *a)
{
    BOOL ok = 0;
    device_state *d;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    if (find_profile(d, profile) != NULL && r != NULL && g != NULL && b != NULL && a != NULL)
    {
        light_state *light = light_to_change(d, profile);
        size_t count = (size_t)d->model.led_count;
        memcpy(light->r, r, count);
        memcpy(light->g, g, count);
        memcpy(light->b, b, count);
        memcpy(light->a, a, count);
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

/*
 * Fills the four channels (same order as SetLedData) with what the LEDs show: the profile's LED
 * data, or, while direct control is on, the colours last sent with UpdateLed (alpha 255).
 */
EXPORT BOOL GetLedData(int pid, int profile, unsigned char *r, unsigned char *g, unsigned char *b,
                       unsigned char *a)
{
    BOOL ok = 0;
    device_state *d;
    profile_state *ps;
    int i;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    ps = find_profile(d, profile);
    if (ps != NULL && r != NULL && g != NULL && b != NULL && a != NULL)
    {
        for (i = 0; i < d->model.led_count; i++)
        {
            if (d->direct_control)
            {
                r[i] = d->direct_rgb[i * 3];
                g[i] = d->direct_rgb[i * 3 + 1];
                b[i] = d->direct_rgb[i * 3 + 2];
                a[i] = 255;
            }
            else
            {
                r[i] = ps->light.r[i];
                g[i] = ps->light.g[i];
                b[i] = ps->light.b[i];
                a[i] = ps->light.a[i];
            }
        }
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

/* One LED of the current profile; y goes to the fourth channel. */
EXPORT BOOL SetSingleLedData(int pid, int led, unsigned char r, unsigned char g, unsigned char b,
                             unsigned char y)
{
    BOOL ok = 0;
    device_state *d;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    if (d != NULL && led >= 0 && led < d->model.led_count)
    {
        light_state *light = light_to_change(d, d->current_profile);
        light->r[led] = r;
        light->g[led] = g;
        light->b[led] = b;
        light->a[led] = y;
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

EXPORT BOOL SetLedTimeout(int pid, int profile, int effect, int timeout)
{
    BOOL ok = 0;
    profile_state *ps;

    pthread_mutex_lock(&state_lock);
    ps = find_profile(find_device(pid), profile);
    if (ps != NULL)
    {
        ps->led_timeout_effect = effect;
        ps->led_timeout = timeout;
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

EXPORT int GetLedTimeout(int pid, int profile) { PROFILE_GET(led_timeout, 0) }

EXPORT int GetLedTimeoutEffect(int pid, int profile) { PROFILE_GET(led_timeout_effect, 0) }

EXPORT BOOL SetLedDirectControl(int pid, BOOL enable) { DEVICE_SET(direct_control, enable ? 1 : 0) }

/* Three bytes (R, G, B) per LED for the device's LED count; only while direct control is on. */
EXPORT BOOL UpdateLed(int pid, const unsigned char *rgb)
{
    BOOL ok = 0;
    device_state *d;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    if (d != NULL && d->direct_control && rgb != NULL)
    {
        memcpy(d->direct_rgb, rgb, (size_t)d->model.led_count * 3);
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

/* A key's value in one of the profile's per-layer key tables. */
#define KEY_SET(table, new_value)                          \
    BOOL ok = 0;                                           \
    device_state *d;                                       \
    profile_state *ps;                                     \
    pthread_mutex_lock(&state_lock);                       \
    d = find_device(pid);                                  \
    ps = find_profile(d, profile);                         \
    if (ps != NULL && valid_key(d, key, layer))            \
    {                                                      \
        ps->table[layer][key] = (new_value);               \
        ok = 1;                                            \
    }                                                      \
    pthread_mutex_unlock(&state_lock);                     \
    return ok;

#define KEY_GET(type, table)                               \
    type value = 0;                                        \
    device_state *d;                                       \
    profile_state *ps;                                     \
    pthread_mutex_lock(&state_lock);                       \
    d = find_device(pid);                                  \
    ps = find_profile(d, profile);                         \
    if (ps != NULL && valid_key(d, key, layer))            \
    {                                                      \
        value = ps->table[layer][key];                     \
    }                                                      \
    pthread_mutex_unlock(&state_lock);                     \
    return value;

/* ---- Keys: one function code per profile, layer and key ---- */

EXPORT BOOL SetKeyData(int pid, int profile, unsigned char key, unsigned int function, unsigned char layer) { KEY_SET(keys, function) }

EXPORT unsigned int GetKeyData(int pid, int profile, unsigned char key, unsigned char layer) { KEY_GET(unsigned int, keys) }

/* Pointer to an int per key of the layer, valid until the next call for this device. */
EXPORT int *GetAllKeyData(int pid, int profile, unsigned char layer)
{
    int *values = NULL;
    device_state *d;
    profile_state *ps;
    int k;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    ps = find_profile(d, profile);
    if (ps != NULL && layer < LAYERS)
    {
        for (k = 0; k < MAX_KEYS; k++)
        {
            d->key_data_out[layer][k] = (int)ps->keys[layer][k];
        }
        values = d->key_data_out[layer];
    }
    pthread_mutex_unlock(&state_lock);
    return values;
}

/* A shortcut is the key's function code 06 mm hh 00 (modifiers, HID code), as the programs read
   it back. */
EXPORT BOOL SetShortCut(int pid, int profile, unsigned char key, unsigned char layer, unsigned char modifiers,
                        unsigned char hid)
{
    BOOL ok = 0;
    device_state *d;
    profile_state *ps;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    ps = find_profile(d, profile);
    if (ps != NULL && valid_key(d, key, layer))
    {
        ps->keys[layer][key] = ((unsigned int)KEY_TYPE_SHORTCUT << 24) | ((unsigned int)modifiers << 16) |
                               ((unsigned int)hid << 8);
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

/* False when the key holds no shortcut. */
EXPORT BOOL GetShortCut(int pid, int profile, int key, unsigned char layer, unsigned char *modifiers,
                        unsigned char *hid)
{
    BOOL ok = 0;
    device_state *d;
    profile_state *ps;

    *modifiers = 0;
    *hid = 0;
    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    ps = find_profile(d, profile);
    if (ps != NULL && valid_key(d, key, layer) && (ps->keys[layer][key] >> 24) == KEY_TYPE_SHORTCUT)
    {
        *modifiers = (unsigned char)(ps->keys[layer][key] >> 16);
        *hid = (unsigned char)(ps->keys[layer][key] >> 8);
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

EXPORT BOOL SetRemap(int pid, int profile, unsigned char key, unsigned char hid, unsigned char layer) { KEY_SET(remaps, hid) }

EXPORT unsigned char GetRemap(int pid, int profile, unsigned char key, unsigned char layer) { KEY_GET(unsigned char, remaps) }

/* One HID code per key of the device. */
EXPORT BOOL SetAllRemap(int pid, int profile, unsigned char layer, const unsigned char *hids)
{
    BOOL ok = 0;
    device_state *d;
    profile_state *ps;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    ps = find_profile(d, profile);
    if (ps != NULL && layer < LAYERS && hids != NULL)
    {
        memcpy(ps->remaps[layer], hids, (size_t)d->model.key_count);
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    return ok;
}

/* Pointer to an int per key of the layer, valid until the next call for this device. */
EXPORT int *GetAllRemap(int pid, int profile, unsigned char layer)
{
    int *values = NULL;
    device_state *d;
    profile_state *ps;
    int k;

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    ps = find_profile(d, profile);
    if (ps != NULL && layer < LAYERS)
    {
        for (k = 0; k < MAX_KEYS; k++)
        {
            d->remap_out[layer][k] = ps->remaps[layer][k];
        }
        values = d->remap_out[layer];
    }
    pthread_mutex_unlock(&state_lock);
    return values;
}

/* ---- Macros ---- */

/*
 * Stores the macro (keyInfoCount actions of 6 bytes) and makes it the key's function:
 * 07 tt aa 00 (type, activate), as the programs read it back. Returns the macro's id (> 0), 0 on
 * failure.
 */
EXPORT int SetMacro(int pid, int profile, unsigned char key, unsigned char layer, unsigned char type,
                    unsigned char activate, const char *name, unsigned short loop_count,
                    unsigned short key_info_count, unsigned char time_base, const unsigned char *data)
{
    int id = 0;
    device_state *d;
    profile_state *ps;
    size_t size = (size_t)key_info_count * MACRO_ACTION_SIZE;

    if (size > MACRO_DATA_SIZE || data == NULL)
    {
        return 0;
    }

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    ps = find_profile(d, profile);
    if (ps != NULL && valid_key(d, key, layer))
    {
        macro_state *macro = ps->macros[layer][key];
        if (macro == NULL)
        {
            macro = calloc(1, sizeof(macro_state));
            ps->macros[layer][key] = macro;
        }
        if (macro != NULL)
        {
            memset(macro, 0, sizeof(macro_state));
            macro->type = type;
            macro->activate = activate;
            macro->time_base = time_base;
            macro->loop_count = loop_count;
            macro->key_info_count = key_info_count;
            if (name != NULL)
            {
                strncpy(macro->name, name, MACRO_NAME_SIZE - 1);
            }
            memcpy(macro->data, data, size);
            ps->keys[layer][key] = ((unsigned int)KEY_TYPE_MACRO << 24) | ((unsigned int)type << 16) |
                                   ((unsigned int)activate << 8);
            id = layer * MAX_KEYS + key + 1;
        }
    }
    pthread_mutex_unlock(&state_lock);
    return id;
}

/* Fills the outputs, the name buffer (72 bytes, NUL-terminated) and the data buffer (12 KiB) with
   the key's macro; returns its id, or 0 and empty outputs when the key holds none. */
EXPORT int GetMacro(int pid, int profile, unsigned char key, unsigned char layer, unsigned char *type,
                    unsigned char *activate, char *name, unsigned short *loop_count,
                    unsigned short *key_info_count, unsigned char *time_base, unsigned char *data)
{
    int id = 0;
    device_state *d;
    profile_state *ps;

    *type = 0;
    *activate = 0;
    *loop_count = 0;
    *key_info_count = 0;
    *time_base = 0;
    if (name != NULL)
    {
        name[0] = '\0';
    }

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    ps = find_profile(d, profile);
    if (ps != NULL && valid_key(d, key, layer) && ps->macros[layer][key] != NULL)
    {
        const macro_state *macro = ps->macros[layer][key];
        *type = macro->type;
        *activate = macro->activate;
        *loop_count = macro->loop_count;
        *key_info_count = macro->key_info_count;
        *time_base = macro->time_base;
        if (name != NULL)
        {
            memcpy(name, macro->name, MACRO_NAME_SIZE);
        }
        if (data != NULL)
        {
            memcpy(data, macro->data, MACRO_DATA_SIZE);
        }
        id = layer * MAX_KEYS + key + 1;
    }
    pthread_mutex_unlock(&state_lock);
    return id;
}

/* ---- Sound and power ---- */

EXPORT int GetToneVolume(int pid) { DEVICE_GET(tone_volume, 0) }

EXPORT BOOL SetToneVolume(int pid, int volume) { DEVICE_SET(tone_volume, volume) }

EXPORT BOOL SetAutoShutdown(int pid, int secs) { DEVICE_SET(auto_shutdown, secs) }

EXPORT BOOL SetMicMonitorEncoderEnable(int pid, BOOL enable) { DEVICE_SET(mic_monitor_encoder, enable ? 1 : 0) }

/* ---- Firmware update ---- */

typedef struct
{
    int pid;
    progress_callback callback;
} update_job;

/* Reports progress in steps of 20 %, then done with success. The firmware version stays as it
   was: nothing the program passes names the new one. */
static void *run_update(void *argument)
{
    update_job job = *(update_job *)argument;
    device_state *d;
    int progress;

    free(argument);
    for (progress = 0; progress <= 100; progress += 20)
    {
        job.callback(job.pid, UPDATE_RUNNING, progress);
        usleep(100 * 1000);
    }

    pthread_mutex_lock(&state_lock);
    d = find_device(job.pid);
    if (d != NULL)
    {
        d->updating = 0;
    }
    pthread_mutex_unlock(&state_lock);

    log_message(job.pid, "Firmware update of %04x done", job.pid);
    job.callback(job.pid, UPDATE_DONE, UPDATE_SUCCESS);
    return NULL;
}

/* Starts the update in the background and returns; false for an unknown device or one already
   updating. */
EXPORT BOOL StartFWUpdate(int pid, const char *binary_file, const char *folder, progress_callback callback)
{
    device_state *d;
    update_job *job;
    pthread_t thread;
    BOOL ok = 0;

    if (callback == NULL)
    {
        return 0;
    }

    pthread_mutex_lock(&state_lock);
    d = find_device(pid);
    if (d != NULL && !d->updating)
    {
        d->updating = 1;
        ok = 1;
    }
    pthread_mutex_unlock(&state_lock);
    if (!ok)
    {
        return 0;
    }

    log_message(pid, "Firmware update of %04x from '%s' in '%s'", pid, binary_file != NULL ? binary_file : "",
                folder != NULL ? folder : "");

    job = malloc(sizeof(update_job));
    if (job == NULL)
    {
        ok = 0;
    }
    else
    {
        job->pid = pid;
        job->callback = callback;
        if (pthread_create(&thread, NULL, run_update, job) == 0)
        {
            pthread_detach(thread);
        }
        else
        {
            free(job);
            ok = 0;
        }
    }

    if (!ok)
    {
        pthread_mutex_lock(&state_lock);
        d->updating = 0;
        pthread_mutex_unlock(&state_lock);
    }
    return ok;
}
