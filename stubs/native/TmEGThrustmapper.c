/*
 * Stand-in for the vendor's driver library TmEGThrustmapper and for the eSwap Pro controller
 * behind it, for running and testing the app on Linux. It is not the vendor's code: its
 * behaviour is worked out from the callers (DALDELIOWrapper, DALDELIOUtils, MappingManager)
 * and its numbers come from src/Assets/script/DALDELIOConstants.cs.
 *
 * Exports the TM_EG_API_* functions the project calls (cdecl, struct layouts of
 * GarbenixEGMapper.cs: Pack 4, UTF-16 strings) and a few TMStub_* functions for tests (and the
 * engine stand-in's joystick list).
 * Not exported, as nothing reaches them: FWOP_*, the remote package/download functions,
 * QueryRemoteVersions, Send/GetDeviceScaledVibrationData, DeviceReadControlStateESwapPro and
 * Device{Get,Set}ModuleLedBrightnessStateESwapPro.
 *
 * Settings (environment), read once at the first TM_EG_API_InitializeLib or TMStub_* call,
 * and again at every TMStub_Reset:
 *   TM_STUB_CONTROLLERS  controllers plugged at start, 0..4 (default 1)
 *   TM_STUB_FIRMWARE     firmware version "major.minor" (default 7.41)
 *   TM_STUB_INIT_STATUS  status answered by TM_EG_API_InitializeLib (default 8193, success)
 *
 * Model of one controller: two non-volatile profiles (0 and 1), each with its mapping and tag;
 * ministick sensitivity and DS4 mode per profile and stick, written at once; one profile can be
 * locked. While locked, a working copy of it (the preview) takes the changes; preview mapping
 * calls need the preview mode on. Commit writes the working copy to the profile, rollback
 * copies the profile back, exit preview keeps the pending changes, unlock (refused in
 * preview) drops them. Callbacks are called on the calling thread, with no lock held.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

#pragma pack(push, 4)
typedef struct { uint32_t xValue, yValue; } TM_POINT_2D;
typedef struct { uint32_t xValueMin, xValueMax, yValueMin, yValueMax; } TM_POINT_2D_RANGES;
typedef struct { TM_POINT_2D_RANGES PointA, PointB, PointC, PointD; } TM_AXIS_MAPPING_INFO;
typedef struct { TM_POINT_2D PointA, PointB, PointC, PointD; } TM_AXIS_MAPPING_STATE;
typedef struct { TM_POINT_2D PointA, PointB; } TM_MOTOR_MAPPING_STATE;
typedef struct {
    uint32_t Version, Size, ProductCode; uint64_t SerialNumber;
    uint16_t FriendlyName[255]; uint8_t MappingSupported;
} TM_DEVICE_BASIC_CAPS;
typedef struct {
    uint32_t ControlId, ButtonProperties, ButtonMinValue, ButtonMaxValue; uint16_t FriendlyName[256];
} TM_BUTTON_CAPS;
typedef struct {
    uint32_t ControlId, AxisProperties, AxisMinValue, AxisMaxValue; uint16_t FriendlyName[256];
    uint32_t NumAxisMappingInfo; TM_AXIS_MAPPING_INFO AxisMappingInfo[16];
} TM_AXIS_CAPS;
typedef struct {
    uint32_t ControlId, MotorMinValue, MotorMaxValue; uint16_t FriendlyName[256];
    TM_POINT_2D_RANGES PointA, PointB;
} TM_MOTOR_CAPS;
typedef struct {
    uint32_t Version, Size, ProductCode, NumberOfMappingProfiles;
    uint32_t NumButtonCaps; TM_BUTTON_CAPS ButtonCaps[64];
    uint32_t NumAxesCaps; TM_AXIS_CAPS AxisCaps[16];
    uint32_t NumMotorCaps; TM_MOTOR_CAPS MotorCaps[4];
} TM_DEVICE_CONTROL_MAPPING_CAPS;
typedef struct { uint32_t ControlId, LogicalOutMappingId, PhysicalInButtonControlId; } TM_DEVICE_CONTROL_MAPPING_BUTTON;
typedef struct {
    uint32_t ControlId, NumAxisMappingStates; TM_AXIS_MAPPING_STATE AxisMappingState[16];
} TM_DEVICE_CONTROL_AXIS_MAPPING_STATE;
typedef struct {
    uint32_t ControlId, NumMotorMappingStates; TM_MOTOR_MAPPING_STATE MotorMappingStates[4];
} TM_DEVICE_CONTROL_MOTOR_MAPPING_STATE;
typedef struct {
    uint32_t Version, Size, ProductCode, NumberOfMappingProfiles;
    uint32_t NumButtonsMappings; TM_DEVICE_CONTROL_MAPPING_BUTTON ButtonMappingStates[64];
    uint32_t NumAxisMappings; TM_DEVICE_CONTROL_AXIS_MAPPING_STATE AxisMappingStates[16];
    uint32_t NumMotorMappings; TM_DEVICE_CONTROL_MOTOR_MAPPING_STATE MotorMappingStates[4];
    uint32_t LeftSquareDeadzone, RightSquareDeadzone;
} TM_DEVICE_CONTROL_MAPPING_STATE;
typedef struct {
    uint32_t ControlId, AxisMapRequestBitMask; TM_AXIS_MAPPING_STATE AxisMappingState[2];
    uint64_t Reserved1, Reserved2;
} TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST;
typedef struct {
    uint32_t ControlId; TM_POINT_2D PointA, PointB; uint64_t Reserved1, Reserved2;
} TM_DEVICE_CONTROL_MOTOR_MAPPING_REQUEST;
typedef struct {
    uint32_t StructVersion, Size, DynamicLibMajorVersion, DynamicLibMinorVersion, DynamicLibBuildNumber;
    uint32_t DeviceDriverMajorVersion, DeviceDriverMinorVersion, DeviceDriverBuildNumber;
    uint32_t DeviceFirmwareVersionMajor, DeviceFirmwareVersionMinor, InstallshieldPackageVersion;
    uint32_t Reserved1, Reserved2, Reserved3, Reserved4, Reserved5, Reserved6;
    uint32_t Reserved7, Reserved8, Reserved9, Reserved10, Reserved11, Reserved12;
} TM_DEVICE_INSTANCE_VERSION_INFORMATION;
typedef struct {
    uint32_t Version, Size, NotificationMessage, ProductCode; uint64_t SerialNumber;
    uint32_t NumButtonFieldsUsed; uint32_t Buttons[10];
    uint8_t bLeftTrigger, bRightTrigger; uint16_t wLeftStickX, wLeftStickY, wRightStickX, wRightStickY;
} TM_NOTIFICATION_CONTROL_CHANGE;
typedef struct {
    uint32_t Version, Size, NotificationMessage, ProductCode; uint64_t SerialNumber;
} TM_NOTIFICATION_DEVICE_CHANGE;
typedef struct {
    uint8_t UpperLeftModuleType, LeftModuleType, RightModuleType, Reserved1, Reserved2, Reserved3, Reserved4;
    uint8_t LeftSquareDeadzone, RightSquareDeadzone;
} TM_ESWAP_PRO_MODULE_GEOGRAPHY;
typedef struct {
    uint32_t Version, Size, NotificationMessage, ProductCode; uint64_t SerialNumber;
    TM_ESWAP_PRO_MODULE_GEOGRAPHY ModuleGeography[1];
} TM_NOTIFICATION_MODULE_GEOGRAPHY_CHANGE;
#pragma pack(pop)

typedef void (*control_cb)(void *notification, void *context);
typedef void (*device_cb)(TM_NOTIFICATION_DEVICE_CHANGE *notification, void *context);

#ifndef TMSTUB_TYPES_ONLY   /* define it to take only the types above (e.g. into a test program) */

enum { /* status codes (DALDELIOConstants: TM_EG_TMAPI_STATUS_BASE 0x2000 + n) */
    ST_OK = 0x2001, ST_NOT_INITIALIZED = 0x2005, ST_INVALID_PARAMETER = 0x2009,
    ST_INCOMPATIBLE_LIB_VERSION = 0x200C, ST_INVALID_INDEX = 0x2023, ST_INVALID_HANDLE = 0x2025,
    ST_INVALID_PRODUCT_CODE = 0x2028, ST_CANNOT_UNLOCK_IN_PREVIEW = 0x202C, ST_ALREADY_LOCKED = 0x202D,
    ST_PROFILE_NOT_LOCKED = 0x2030, ST_INVALID_PROFILE_STATE = 0x2031, ST_INVALID_BUTTON_MAPPING = 0x2034,
    ST_BUTTON_MAPPING_INVALID = 0x2036, ST_INVALID_CONTROL_ID = 0x2039, ST_POINT_X_TOO_LARGE = 0x203B,
    ST_POINT_Y_TOO_LARGE = 0x203D, ST_POINT_X_OVERLAP = 0x203F, ST_POINT_Y_OVERLAP = 0x2040,
    ST_INVALID_MAP_REQ_BITMASK = 0x2042
};
enum { MSG_ARRIVAL = 0x8001, MSG_DEPARTURE = 0x8002, MSG_CONTROL_CHANGE = 0x8003, MSG_GEOGRAPHY_CHANGE = 0x8004 };
enum { PRODUCT_ESWAP_PRO = 1, NUM_BUTTONS = 22, AXIS_FIRST = 22, NUM_AXES = 6, MOTOR_FIRST = 28, NUM_MOTORS = 2 };
enum { SENS_STANDARD = 1, DS4_ON = 2, TYPE_FACTORY = 1, TYPE_NON_VOLATILE = 2, TYPE_PREVIEW = 3 };
#define PADDLE_DISABLED 0x80u  /* PhysicalIn of a paddle mapped to nothing (CONTROL_ID_MASK_BUTTON_INACTIVE) */
#define NO_TAG 0xFFFFFFFFu
#define MAX_DEVICES 4

typedef struct { TM_DEVICE_CONTROL_MAPPING_STATE map; uint32_t tag; } profile_t;
typedef struct {
    uint64_t serial; uintptr_t handle; control_cb cb; void *ctx;
    profile_t nv[2], pv;             /* stored profiles; working copy of the locked one */
    uint32_t sens[2][2], ds4[2][2];  /* [profile][stick - 1] */
    int locked, preview; uint32_t cur;
    TM_ESWAP_PRO_MODULE_GEOGRAPHY geo;
    uint32_t vib[2]; uint8_t trig[2]; uint16_t stick[2][2];
} device_t;

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static int configured, initialized, plugged, caps_failing;
static uint32_t init_status, fw_major, fw_minor, last_vib[2];
static uintptr_t next_handle = 0x1000;
static device_cb global_cb; static void *global_ctx;
static device_t devs[MAX_DEVICES];
static TM_DEVICE_CONTROL_MAPPING_STATE factory;
static TM_DEVICE_CONTROL_MAPPING_CAPS caps;

static const char *button_names[NUM_BUTTONS] = { "L1", "R1", "L2", "R2", "SHARE", "OPTIONS", "L3", "R3",
    "DPAD UP", "DPAD DOWN", "DPAD LEFT", "DPAD RIGHT", "SQUARE", "CROSS", "CIRCLE", "TRIANGLE",
    "M1", "M2", "M3", "M4", "F1", "F2" };
static const char *axis_names[NUM_AXES] = { "LEFT MINISTICK X", "LEFT MINISTICK Y", "RIGHT MINISTICK X",
    "RIGHT MINISTICK Y", "LEFT TRIGGER", "RIGHT TRIGGER" };

static void utf16(uint16_t *dst, const char *src) { while ((*dst++ = (uint8_t)*src++)) {} }
static int mappable(uint32_t id) { return id < 16 && id != 4 && id != 5; }   /* remappable buttons */
static int paddle(uint32_t id) { return id >= 16 && id < NUM_BUTTONS; }     /* M1-M4, F1, F2 */
static void line(TM_AXIS_MAPPING_STATE *s, uint32_t b, uint32_t c) {
    s->PointA = (TM_POINT_2D){ 0, 0 }; s->PointB = (TM_POINT_2D){ b, b };
    s->PointC = (TM_POINT_2D){ c, c }; s->PointD = (TM_POINT_2D){ 255, 255 };
}

static void build_tables(void) {
    TM_DEVICE_CONTROL_MAPPING_STATE *m = &factory;
    memset(m, 0, sizeof *m); memset(&caps, 0, sizeof caps);
    m->Version = caps.Version = 1; m->Size = sizeof *m; caps.Size = sizeof caps;
    m->ProductCode = caps.ProductCode = PRODUCT_ESWAP_PRO; m->NumberOfMappingProfiles = caps.NumberOfMappingProfiles = 2;
    m->NumButtonsMappings = caps.NumButtonCaps = NUM_BUTTONS;
    for (uint32_t i = 0; i < NUM_BUTTONS; i++) {
        /* each button on itself; paddles (only assignable) map to nothing */
        m->ButtonMappingStates[i] = (TM_DEVICE_CONTROL_MAPPING_BUTTON){ i, i, paddle(i) ? PADDLE_DISABLED : i };
        TM_BUTTON_CAPS *b = &caps.ButtonCaps[i];
        b->ControlId = i; b->ButtonMaxValue = 1; utf16(b->FriendlyName, button_names[i]);
        b->ButtonProperties = mappable(i) ? 0x4 : paddle(i) ? 0x8 : 0;  /* MAPPING / ASSIGN_SUPPORTED */
    }
    m->NumAxisMappings = caps.NumAxesCaps = NUM_AXES;
    for (uint32_t i = 0; i < NUM_AXES; i++) {
        int trigger = i >= 4;
        TM_DEVICE_CONTROL_AXIS_MAPPING_STATE *a = &m->AxisMappingStates[i];
        a->ControlId = AXIS_FIRST + i; a->NumAxisMappingStates = trigger ? 1 : 2;
        /* linear: ministick curve points at thirds (MinistickUtils), trigger points at 0.33/0.66 of 255 */
        for (uint32_t h = 0; h < a->NumAxisMappingStates; h++)
            line(&a->AxisMappingState[h], trigger ? 84 : 85, trigger ? 168 : 170);
        TM_AXIS_CAPS *c = &caps.AxisCaps[i];
        c->ControlId = a->ControlId; c->AxisMaxValue = trigger ? 255 : 65535; utf16(c->FriendlyName, axis_names[i]);
        c->NumAxisMappingInfo = a->NumAxisMappingStates;
        for (uint32_t h = 0; h < c->NumAxisMappingInfo; h++) {
            TM_POINT_2D_RANGES r = { 0, 255, 0, 255 };
            c->AxisMappingInfo[h] = (TM_AXIS_MAPPING_INFO){ r, r, r, r };
        }
    }
    m->NumMotorMappings = caps.NumMotorCaps = NUM_MOTORS;
    for (uint32_t i = 0; i < NUM_MOTORS; i++) {
        TM_DEVICE_CONTROL_MOTOR_MAPPING_STATE *s = &m->MotorMappingStates[i];
        s->ControlId = MOTOR_FIRST + i; s->NumMotorMappingStates = 1;
        s->MotorMappingStates[0] = (TM_MOTOR_MAPPING_STATE){ { 0, 0 }, { 255, 255 } };  /* full intensity */
        TM_MOTOR_CAPS *c = &caps.MotorCaps[i];
        c->ControlId = s->ControlId; c->MotorMaxValue = 255; utf16(c->FriendlyName, i ? "RIGHT MOTOR" : "LEFT MOTOR");
        c->PointA = (TM_POINT_2D_RANGES){ 0, 0, 0, 0 }; c->PointB = (TM_POINT_2D_RANGES){ 0, 255, 0, 255 };
    }
}

static void configure(void) {
    const char *s;
    build_tables();
    plugged = (s = getenv("TM_STUB_CONTROLLERS")) && *s ? atoi(s) : 1;
    plugged = plugged < 0 ? 0 : plugged > MAX_DEVICES ? MAX_DEVICES : plugged;
    fw_major = 7; fw_minor = 41;
    if ((s = getenv("TM_STUB_FIRMWARE")) && *s) sscanf(s, "%u.%u", &fw_major, &fw_minor);
    init_status = (s = getenv("TM_STUB_INIT_STATUS")) && *s ? (uint32_t)strtoul(s, NULL, 0) : ST_OK;
    for (int i = 0; i < MAX_DEVICES; i++) {
        device_t *d = &devs[i];
        memset(d, 0, sizeof *d);
        d->serial = 0x45535750000001ull + i;
        for (int p = 0; p < 2; p++) {
            d->nv[p].map = factory; d->nv[p].tag = NO_TAG;
            d->sens[p][0] = d->sens[p][1] = SENS_STANDARD; d->ds4[p][0] = d->ds4[p][1] = DS4_ON;
        }
        d->geo.UpperLeftModuleType = 0; d->geo.LeftModuleType = 1; d->geo.RightModuleType = 0;  /* stick, d-pad, stick */
    }
    initialized = 0; global_cb = NULL; global_ctx = NULL; last_vib[0] = last_vib[1] = 0; caps_failing = -1;
    configured = 1;
}

static void close_device(device_t *d) { d->handle = 0; d->cb = NULL; d->ctx = NULL; d->locked = d->preview = 0; }

static device_t *by_handle(uintptr_t h) {
    for (int i = 0; i < plugged; i++) if (h && devs[i].handle == h) return &devs[i];
    return NULL;
}

static uint32_t done(uint32_t status) { pthread_mutex_unlock(&mu); return status; }
#define ENTER pthread_mutex_lock(&mu); if (!initialized) return done(ST_NOT_INITIALIZED)
#define DEVICE ENTER; device_t *d = by_handle(handle); if (!d) return done(ST_INVALID_HANDLE)
#define CHECK(x) do { uint32_t st_ = (x); if (st_ != ST_OK) return done(st_); } while (0)

static uint32_t need_lock(device_t *d, uint32_t p) {
    if (p > 1) return ST_INVALID_PARAMETER;
    return d->locked && d->cur == p ? ST_OK : ST_PROFILE_NOT_LOCKED;
}
static uint32_t need_preview(device_t *d, uint32_t p) {
    uint32_t st = need_lock(d, p);
    return st == ST_OK && !d->preview ? ST_INVALID_PROFILE_STATE : st;
}
static uint32_t validate(device_t *d) {  /* a button may not be assigned twice (paddles aside) */
    TM_DEVICE_CONTROL_MAPPING_BUTTON *b = d->pv.map.ButtonMappingStates;
    for (uint32_t i = 0; i < 16; i++)
        for (uint32_t j = i + 1; j < 16; j++)
            if (mappable(i) && mappable(j) && b[i].LogicalOutMappingId == b[j].LogicalOutMappingId)
                return ST_BUTTON_MAPPING_INVALID;
    return ST_OK;
}
static uint32_t check_points(const TM_AXIS_MAPPING_STATE *s) {
    const TM_POINT_2D *pt = &s->PointA;
    for (int k = 0; k < 4; k++) {
        if (pt[k].xValue > 255) return ST_POINT_X_TOO_LARGE;
        if (pt[k].yValue > 255) return ST_POINT_Y_TOO_LARGE;
        if (k && pt[k].xValue < pt[k - 1].xValue) return ST_POINT_X_OVERLAP;
        if (k && pt[k].yValue < pt[k - 1].yValue) return ST_POINT_Y_OVERLAP;
    }
    return ST_OK;
}

/* ------------------------------------------------------------------ library, devices */

uint32_t TM_EG_API_InitializeLib(uint32_t clientMajor, uint32_t clientMinor, uint32_t *libMajor,
                                 uint32_t *libMinor, uint32_t *libBuild, uintptr_t r1, uintptr_t r2) {
    pthread_mutex_lock(&mu);
    if (!configured) configure();
    *libMajor = 2; *libMinor = 2; *libBuild = 5;
    if (init_status != ST_OK) return done(init_status);
    if (clientMajor != 2) return done(ST_INCOMPATIBLE_LIB_VERSION);
    initialized = 1;   /* a second call while initialized also succeeds */
    return done(ST_OK);
}

uint32_t TM_EG_API_DeInitializeLib(uintptr_t r1, uintptr_t r2) {
    ENTER;
    for (int i = 0; i < MAX_DEVICES; i++) close_device(&devs[i]);
    global_cb = NULL; global_ctx = NULL; initialized = 0;
    return done(ST_OK);
}

uint32_t TM_EG_API_RegisterGlobalNotifications(device_cb cb, void *context, uintptr_t r1, uintptr_t r2) {
    ENTER;
    global_cb = cb; global_ctx = context;
    return done(ST_OK);
}

uint32_t TM_EG_API_UnRegisterGlobalNotifications(device_cb cb, uintptr_t r1, uintptr_t r2) {
    ENTER;
    global_cb = NULL; global_ctx = NULL;
    return done(ST_OK);
}

uint32_t TM_EG_API_GetNumberOfConnectedSupportedDevices(uint32_t *count, uintptr_t r1, uintptr_t r2) {
    ENTER;
    *count = (uint32_t)plugged;
    return done(ST_OK);
}

uint32_t TM_EG_API_GetBasicDeviceCapsViaIndex(uint32_t index, TM_DEVICE_BASIC_CAPS *out, uintptr_t r1, uintptr_t r2) {
    ENTER;
    if (index >= (uint32_t)plugged || (int)index == caps_failing) return done(ST_INVALID_INDEX);
    memset(out, 0, sizeof *out);
    out->Version = 1; out->Size = sizeof *out; out->ProductCode = PRODUCT_ESWAP_PRO;
    out->SerialNumber = devs[index].serial; utf16(out->FriendlyName, "eSwap PRO Controller");
    out->MappingSupported = 1;
    return done(ST_OK);
}

/* Opening an opened device closes the old handle (its lock and pending changes go). */
uint32_t TM_EG_API_OpenDeviceViaIndex(uint32_t index, control_cb cb, void *context, uintptr_t *handle,
                                      uintptr_t r1, uintptr_t r2) {
    ENTER;
    if (index >= (uint32_t)plugged) return done(ST_INVALID_INDEX);
    device_t *d = &devs[index];
    close_device(d);
    d->handle = *handle = next_handle++; d->cb = cb; d->ctx = context;
    return done(ST_OK);
}

uint32_t TM_EG_API_CloseDeviceViaHandle(uintptr_t handle, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    close_device(d);
    return done(ST_OK);
}

uint32_t TM_EG_API_GetDeviceControlsMappingCapsViaProductCode(uint32_t productCode, TM_DEVICE_CONTROL_MAPPING_CAPS *out,
                                                              uintptr_t r1, uintptr_t r2) {
    ENTER;
    if (productCode != PRODUCT_ESWAP_PRO) return done(ST_INVALID_PRODUCT_CODE);
    *out = caps;
    return done(ST_OK);
}

uint32_t TM_EG_API_QueryLocalVersions(uintptr_t handle, TM_DEVICE_INSTANCE_VERSION_INFORMATION *out, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    memset(out, 0, sizeof *out);
    out->StructVersion = 1; out->Size = sizeof *out;
    out->DynamicLibMajorVersion = 2; out->DynamicLibMinorVersion = 2; out->DynamicLibBuildNumber = 5;
    out->DeviceDriverMajorVersion = 1; out->DeviceDriverMinorVersion = 0;
    out->DeviceFirmwareVersionMajor = fw_major; out->DeviceFirmwareVersionMinor = fw_minor;
    return done(ST_OK);
}

uint32_t TM_EG_API_DeviceReadModuleGeographyStateESwapPro(uintptr_t handle, TM_NOTIFICATION_MODULE_GEOGRAPHY_CHANGE *out,
                                                          uintptr_t r1, uintptr_t r2) {
    DEVICE;
    memset(out, 0, sizeof *out);
    out->Version = 1; out->Size = sizeof *out; out->NotificationMessage = MSG_GEOGRAPHY_CHANGE;
    out->ProductCode = PRODUCT_ESWAP_PRO; out->SerialNumber = d->serial; out->ModuleGeography[0] = d->geo;
    return done(ST_OK);
}

/* ------------------------------------------------------------------ profiles */

uint32_t TM_EG_API_GetDeviceControlsMapping(uintptr_t handle, uint32_t p, int32_t type,
                                            TM_DEVICE_CONTROL_MAPPING_STATE *out, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    if (p > 1) return done(ST_INVALID_PARAMETER);
    if (type == TYPE_FACTORY) *out = factory;
    else if (type == TYPE_NON_VOLATILE) *out = d->nv[p].map;
    else if (type == TYPE_PREVIEW) *out = d->locked && d->cur == p ? d->pv.map : d->nv[p].map;
    else return done(ST_INVALID_PARAMETER);
    return done(ST_OK);
}

uint32_t TM_EG_API_QueryCurrentDeviceProfileInfo(uintptr_t handle, uint32_t *p, uint32_t *lockStatus, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    *p = d->cur; *lockStatus = (uint32_t)d->locked;
    return done(ST_OK);
}

uint32_t TM_EG_API_QueryCurrentDeviceProfileInfoEx(uintptr_t handle, uint32_t *p, uint32_t *lockStatus,
                                                   uint32_t *previewStatus, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    *p = d->cur; *lockStatus = (uint32_t)d->locked; *previewStatus = (uint32_t)d->preview;
    return done(ST_OK);
}

/* LockStatus answers whether profile p is locked after the call. */
uint32_t TM_EG_API_LockDeviceProfileForMapping(uintptr_t handle, uint32_t p, uint32_t *lockStatus, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    *lockStatus = 0;
    if (p > 1) return done(ST_INVALID_PARAMETER);
    if (d->locked && d->cur != p) return done(ST_ALREADY_LOCKED);
    if (!d->locked) { d->locked = 1; d->cur = p; d->pv = d->nv[p]; }
    *lockStatus = 1;
    return done(ST_OK);
}

uint32_t TM_EG_API_UnlockDeviceProfile(uintptr_t handle, uint32_t p, uint32_t *lockStatus, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    *lockStatus = 0;
    CHECK(need_lock(d, p));
    if (d->preview) { *lockStatus = 1; return done(ST_CANNOT_UNLOCK_IN_PREVIEW); }
    d->locked = 0;   /* pending changes are dropped */
    return done(ST_OK);
}

uint32_t TM_EG_API_DeviceEnterMappingPreview(uintptr_t handle, uint32_t p, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    CHECK(need_lock(d, p));
    d->preview = 1;
    return done(ST_OK);
}

uint32_t TM_EG_API_DeviceExitMappingPreview(uintptr_t handle, uint32_t p, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    CHECK(need_lock(d, p));
    d->preview = 0;   /* pending changes stay until commit, rollback or unlock */
    return done(ST_OK);
}

uint32_t TM_EG_API_ValidateMappingPreview(uintptr_t handle, uint32_t p, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    CHECK(need_lock(d, p));
    return done(validate(d));
}

uint32_t TM_EG_API_AreTherePendingMappingChanges(uintptr_t handle, uint32_t p, uint32_t *pending, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    *pending = 0;
    CHECK(need_lock(d, p));
    *pending = memcmp(&d->pv, &d->nv[p], sizeof d->pv) != 0;
    return done(ST_OK);
}

uint32_t TM_EG_API_DeviceCommitMappingPreview(uintptr_t handle, uint32_t p, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    CHECK(need_lock(d, p));
    CHECK(validate(d));
    d->nv[p] = d->pv;
    return done(ST_OK);
}

uint32_t TM_EG_API_DeviceRollbackMappingPreviewChanges(uintptr_t handle, uint32_t p, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    CHECK(need_lock(d, p));
    d->pv = d->nv[p];
    return done(ST_OK);
}

uint32_t TM_EG_API_DevicePreviewButtonMapping(uintptr_t handle, uint32_t p, TM_DEVICE_CONTROL_MAPPING_BUTTON *b,
                                              uintptr_t r1, uintptr_t r2) {
    DEVICE;
    CHECK(need_preview(d, p));
    uint32_t id = b->ControlId, in = b->PhysicalInButtonControlId, out = b->LogicalOutMappingId;
    if (id >= NUM_BUTTONS) return done(ST_INVALID_CONTROL_ID);
    /* button: {id, in = id, out = target}; paddle: {id, in = target or "none" (>= 22), out = id} */
    int ok = mappable(id) ? in == id && mappable(out)
           : paddle(id) ? out == id && (mappable(in) || in >= NUM_BUTTONS)
           : in == id && out == id;   /* SHARE, OPTIONS stay as they are */
    if (!ok) return done(ST_INVALID_BUTTON_MAPPING);
    d->pv.map.ButtonMappingStates[id] = *b;
    return done(ST_OK);
}

uint32_t TM_EG_API_DevicePreviewAxisMapping(uintptr_t handle, uint32_t p, TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST *req,
                                            uintptr_t r1, uintptr_t r2) {
    DEVICE;
    CHECK(need_preview(d, p));
    if (req->ControlId < AXIS_FIRST || req->ControlId >= AXIS_FIRST + NUM_AXES) return done(ST_INVALID_CONTROL_ID);
    TM_DEVICE_CONTROL_AXIS_MAPPING_STATE *a = &d->pv.map.AxisMappingStates[req->ControlId - AXIS_FIRST];
    uint32_t mask = req->AxisMapRequestBitMask;   /* bit 1: first half (or trigger), bit 2: second half */
    if (mask == 0 || mask >= (1u << a->NumAxisMappingStates)) return done(ST_INVALID_MAP_REQ_BITMASK);
    for (int h = 0; h < 2; h++) if (mask & (1u << h)) CHECK(check_points(&req->AxisMappingState[h]));
    for (int h = 0; h < 2; h++) if (mask & (1u << h)) a->AxisMappingState[h] = req->AxisMappingState[h];
    return done(ST_OK);
}

uint32_t TM_EG_API_DevicePreviewMotorMapping(uintptr_t handle, uint32_t p, TM_DEVICE_CONTROL_MOTOR_MAPPING_REQUEST *req,
                                             uintptr_t r1, uintptr_t r2) {
    DEVICE;
    CHECK(need_preview(d, p));
    if (req->ControlId < MOTOR_FIRST || req->ControlId >= MOTOR_FIRST + NUM_MOTORS) return done(ST_INVALID_CONTROL_ID);
    if (req->PointA.xValue > 255 || req->PointB.xValue > 255) return done(ST_POINT_X_TOO_LARGE);
    if (req->PointA.yValue > 255 || req->PointB.yValue > 255) return done(ST_POINT_Y_TOO_LARGE);
    d->pv.map.MotorMappingStates[req->ControlId - MOTOR_FIRST].MotorMappingStates[0] = (TM_MOTOR_MAPPING_STATE){ req->PointA, req->PointB };
    return done(ST_OK);
}

/* Control groups of DALDELIOConstants (CONTROL_GROUP_*): bit -> control id, half axis (-1: whole control). */
static const struct { uint64_t bit; int id, half; } groups[] = {
    { 0x4, 22, -1 }, { 0x4, 23, -1 }, { 0x4, 24, -1 }, { 0x4, 25, -1 },
    { 0x8, 22, 0 }, { 0x10, 22, 1 }, { 0x20, 23, 0 }, { 0x40, 23, 1 },
    { 0x80, 24, 0 }, { 0x100, 24, 1 }, { 0x200, 25, 0 }, { 0x400, 25, 1 },
    { 0x800, 26, -1 }, { 0x800, 27, -1 }, { 0x1000, 26, -1 }, { 0x2000, 27, -1 },
    { 0x4000, 28, -1 }, { 0x4000, 29, -1 }, { 0x8000, 28, -1 }, { 0x10000, 29, -1 },
};

static uint32_t reset_groups(device_t *d, uint32_t p, uint64_t g, uint32_t commit) {
    if (g == 0 || g >= 0x200000) return ST_INVALID_PARAMETER;
    if (g & 1) g = 0x1FFFFE;   /* all controls */
    TM_DEVICE_CONTROL_MAPPING_STATE *m = &d->pv.map;
    if (g & 0x2) memcpy(m->ButtonMappingStates, factory.ButtonMappingStates, sizeof m->ButtonMappingStates);
    for (size_t i = 0; i < sizeof groups / sizeof groups[0]; i++) {
        if (!(g & groups[i].bit)) continue;
        int id = groups[i].id, h = groups[i].half;
        if (id >= MOTOR_FIRST) m->MotorMappingStates[id - MOTOR_FIRST] = factory.MotorMappingStates[id - MOTOR_FIRST];
        else if (h < 0) m->AxisMappingStates[id - AXIS_FIRST] = factory.AxisMappingStates[id - AXIS_FIRST];
        else m->AxisMappingStates[id - AXIS_FIRST].AxisMappingState[h] = factory.AxisMappingStates[id - AXIS_FIRST].AxisMappingState[h];
    }
    if (g & 0x20000) d->pv.tag = NO_TAG;
    if (g & 0x40000) d->sens[p][0] = d->sens[p][1] = SENS_STANDARD;   /* written at once, as by Set */
    if (g & 0x80000) d->ds4[p][0] = d->ds4[p][1] = DS4_ON;
    if (commit) d->nv[p] = d->pv;                                     /* 0x100000 (LED brightness): nothing kept */
    return ST_OK;
}

uint32_t TM_EG_API_DeviceMappingResetToDefault(uintptr_t handle, uint32_t p, uint32_t commit, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    CHECK(need_lock(d, p));
    return done(reset_groups(d, p, 1, commit));
}

uint32_t TM_EG_API_DeviceMappingResetToDefaultEx(uintptr_t handle, uint32_t p, uint64_t group, uint32_t commit,
                                                 uintptr_t r1, uintptr_t r2) {
    DEVICE;
    CHECK(need_lock(d, p));
    return done(reset_groups(d, p, group, commit));
}

/* The tag is written into the working copy (committed with it) and read from the stored profile. */
uint32_t TM_EG_API_WriteDeviceProfileTagNumber(uintptr_t handle, uint32_t p, uint32_t tag, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    CHECK(need_lock(d, p));
    d->pv.tag = tag;
    return done(ST_OK);
}

uint32_t TM_EG_API_ReadDeviceProfileTagNumber(uintptr_t handle, uint32_t p, uint32_t *tag, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    if (p > 1) return done(ST_INVALID_PARAMETER);
    *tag = d->nv[p].tag;
    return done(ST_OK);
}

/* Ministick settings: per profile and stick (1 left, 2 right), values 1..2, stored at once. */
static uint32_t *stick_setting(uint32_t (*table)[2], uint32_t p, int32_t stick) {
    return p <= 1 && (stick == 1 || stick == 2) ? &table[p][stick - 1] : NULL;
}

uint32_t TM_EG_API_SetMinistickSensitivity(uintptr_t handle, uint32_t p, int32_t stick, int32_t value, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    uint32_t *v = stick_setting(d->sens, p, stick);
    if (!v || value < 1 || value > 2) return done(ST_INVALID_PARAMETER);
    *v = (uint32_t)value;
    return done(ST_OK);
}

uint32_t TM_EG_API_GetMinistickSensitivity(uintptr_t handle, uint32_t p, int32_t stick, int32_t *value, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    uint32_t *v = stick_setting(d->sens, p, stick);
    if (!v) return done(ST_INVALID_PARAMETER);
    *value = (int32_t)*v;
    return done(ST_OK);
}

uint32_t TM_EG_API_SetMinistickDS4Mode(uintptr_t handle, uint32_t p, int32_t stick, int32_t value, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    uint32_t *v = stick_setting(d->ds4, p, stick);
    if (!v || value < 1 || value > 2) return done(ST_INVALID_PARAMETER);
    *v = (uint32_t)value;
    return done(ST_OK);
}

uint32_t TM_EG_API_GetMinistickDS4Mode(uintptr_t handle, uint32_t p, int32_t stick, int32_t *value, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    uint32_t *v = stick_setting(d->ds4, p, stick);
    if (!v) return done(ST_INVALID_PARAMETER);
    *value = (int32_t)*v;
    return done(ST_OK);
}

uint32_t TM_EG_API_SendDeviceNativeVibrationData(uintptr_t handle, uint32_t left, uint32_t right, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    d->vib[0] = last_vib[0] = left; d->vib[1] = last_vib[1] = right;
    return done(ST_OK);
}

uint32_t TM_EG_API_GetDeviceNativeVibrationData(uintptr_t handle, uint32_t *left, uint32_t *right, uintptr_t r1, uintptr_t r2) {
    DEVICE;
    *left = d->vib[0]; *right = d->vib[1];
    return done(ST_OK);
}

/* ------------------------------------------------------------------ TMStub_*: tests and tries only */

static void stub_enter(void) { pthread_mutex_lock(&mu); if (!configured) configure(); }

void TMStub_Reset(void) {
    pthread_mutex_lock(&mu);
    configure();
    pthread_mutex_unlock(&mu);
}

/* Plugs or unplugs controllers (kept in order: indexes 0..n-1); each change is told to the
   global DeviceChange callback. An unplugged controller keeps its profiles. */
void TMStub_SetConnectedCount(uint32_t n) {
    TM_NOTIFICATION_DEVICE_CHANGE notes[MAX_DEVICES];
    int count = 0;
    stub_enter();
    if (n > MAX_DEVICES) n = MAX_DEVICES;
    for (int i = 0; i < MAX_DEVICES; i++) {
        int was = i < plugged, is = i < (int)n;
        if (was == is) continue;
        device_t *d = &devs[i];
        if (was) {
            close_device(d);
            memset(d->vib, 0, sizeof d->vib); memset(d->trig, 0, sizeof d->trig); memset(d->stick, 0, sizeof d->stick);
        }
        notes[count++] = (TM_NOTIFICATION_DEVICE_CHANGE){ 1, sizeof notes[0], is ? MSG_ARRIVAL : MSG_DEPARTURE,
                                                          PRODUCT_ESWAP_PRO, d->serial };
    }
    plugged = (int)n;
    device_cb cb = global_cb; void *ctx = global_ctx;
    pthread_mutex_unlock(&mu);
    for (int i = 0; cb && i < count; i++) cb(&notes[i], ctx);
}

/* How many controllers are plugged: the stand-in engine lists one joystick for each. */
uint32_t TMStub_GetConnectedCount(void) {
    stub_enter();
    uint32_t n = (uint32_t)plugged;
    pthread_mutex_unlock(&mu);
    return n;
}

/* The caps query of the controller at index fails from now on (-1: none), as for a controller
   unplugged between the count and the query. */
void TMStub_FailCapsQuery(int index) {
    stub_enter();
    caps_failing = index;
    pthread_mutex_unlock(&mu);
}

void TMStub_SetFirmwareVersion(uint32_t major, uint32_t minor) {
    stub_enter();
    fw_major = major; fw_minor = minor;
    pthread_mutex_unlock(&mu);
}

void TMStub_GetVibration(uint32_t *left, uint32_t *right) {
    stub_enter();
    *left = last_vib[0]; *right = last_vib[1];
    pthread_mutex_unlock(&mu);
}

/* Controller 0 sends a notification to the ControlChange callback it was opened with (if open).
   Called with the mutex held; releases it. */
static void send_control(int geography) {
    union { TM_NOTIFICATION_CONTROL_CHANGE c; TM_NOTIFICATION_MODULE_GEOGRAPHY_CHANGE g; } n;
    device_t *d = &devs[0];
    control_cb cb = plugged > 0 ? d->cb : NULL; void *ctx = d->ctx;
    memset(&n, 0, sizeof n);
    if (geography) {
        n.g.Version = 1; n.g.Size = sizeof n.g; n.g.NotificationMessage = MSG_GEOGRAPHY_CHANGE;
        n.g.ProductCode = PRODUCT_ESWAP_PRO; n.g.SerialNumber = d->serial; n.g.ModuleGeography[0] = d->geo;
    } else {
        n.c.Version = 1; n.c.Size = sizeof n.c; n.c.NotificationMessage = MSG_CONTROL_CHANGE;
        n.c.ProductCode = PRODUCT_ESWAP_PRO; n.c.SerialNumber = d->serial; n.c.NumButtonFieldsUsed = 1;
        n.c.bLeftTrigger = d->trig[0]; n.c.bRightTrigger = d->trig[1];
        n.c.wLeftStickX = d->stick[0][0]; n.c.wLeftStickY = d->stick[0][1];
        n.c.wRightStickX = d->stick[1][0]; n.c.wRightStickY = d->stick[1][1];
    }
    pthread_mutex_unlock(&mu);
    if (cb) cb(&n, ctx);
}

/* x, y in -32767..32767; sent as MappingManager.ConvertMinistickNotificationValues reads them
   back (a negative v travels as 65536 + v). */
static uint16_t stick_raw(int v) {
    v = v < -32767 ? -32767 : v > 32767 ? 32767 : v;
    return (uint16_t)(v < 0 ? 65536 + v : v);
}

void TMStub_SendStick(int side, int x, int y) {
    stub_enter();
    if (side != 0 && side != 1) { pthread_mutex_unlock(&mu); return; }
    devs[0].stick[side][0] = stick_raw(x); devs[0].stick[side][1] = stick_raw(y);
    send_control(0);
}

void TMStub_SendTrigger(int side, int value) {
    stub_enter();
    if (side != 0 && side != 1) { pthread_mutex_unlock(&mu); return; }
    devs[0].trig[side] = (uint8_t)(value < 0 ? 0 : value > 255 ? 255 : value);
    send_control(0);
}

/* side: 0 upper-left, 1 left, 2 right; moduleType: MODULE_TYPE_* of DALDELIOConstants. */
void TMStub_SwapModule(int side, uint32_t moduleType) {
    stub_enter();
    TM_ESWAP_PRO_MODULE_GEOGRAPHY *g = &devs[0].geo;
    if (side == 0) g->UpperLeftModuleType = (uint8_t)moduleType;
    else if (side == 1) g->LeftModuleType = (uint8_t)moduleType;
    else if (side == 2) g->RightModuleType = (uint8_t)moduleType;
    else { pthread_mutex_unlock(&mu); return; }
    send_control(1);
}

#endif /* TMSTUB_TYPES_ONLY */
