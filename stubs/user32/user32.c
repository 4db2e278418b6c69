/*
 * Stand-in for Windows user32.dll, used only when Sdgt runs under Mono off Windows (mapped by
 * Sdgt.dll.config). It provides the user32 calls Sdgt makes: ShowCursor, SetCursorPos,
 * GetIconInfo and the raw-input calls. It makes up no input by itself: its device list and its
 * raw-input records are set through the SdgtStub_* calls below, by a test or the example.
 * Structures follow the Win32 layouts for the running pointer size.
 */
#include <stdint.h>
#include <string.h>

typedef int BOOL;
typedef unsigned int UINT;
typedef void *HANDLE;

typedef struct { BOOL fIcon; uint32_t xHotspot; uint32_t yHotspot; HANDLE hbmMask; HANDLE hbmColor; } ICONINFO;
typedef struct { HANDLE hDevice; uint32_t dwType; } RAWINPUTDEVICELIST;
typedef struct { uint16_t usUsagePage; uint16_t usUsage; uint32_t dwFlags; HANDLE hwndTarget; } RAWINPUTDEVICE;
typedef struct { uint32_t dwType; uint32_t dwSize; HANDLE hDevice; uintptr_t wParam; } RAWINPUTHEADER;
typedef struct {
    uint16_t usFlags;
    union { uint32_t ulButtons; struct { uint16_t usButtonFlags; uint16_t usButtonData; } s; } u;
    uint32_t ulRawButtons;
    int32_t lLastX;
    int32_t lLastY;
    uint32_t ulExtraInformation;
} RAWMOUSE;
typedef struct { RAWINPUTHEADER header; RAWMOUSE mouse; } RAWINPUT;

#define RID_INPUT 0x10000003
#define RID_HEADER 0x10000005
#define RIDI_DEVICENAME 0x20000007
#define RIDEV_REMOVE 0x00000001
#define RIM_TYPEMOUSE 0
#define FAIL ((UINT)-1)

#define MAXDEVICES 64
#define MAXNAME 128
#define MAXRECORDS 256
#define FIRSTRECORD 0x10000

static RAWINPUTDEVICELIST devices[MAXDEVICES];
static char names[MAXDEVICES][MAXNAME];
static UINT deviceCount = 0;

static RAWINPUT records[MAXRECORDS];
static uintptr_t recordHandles[MAXRECORDS];
static uintptr_t nextRecord = FIRSTRECORD;

static HANDLE mouseTarget = 0;
static int cursorCount = 0;
static int cursorX = 0, cursorY = 0;

/* --- user32 calls --- */

int ShowCursor(BOOL bShow)
{
    cursorCount += bShow ? 1 : -1;
    return cursorCount;
}

BOOL SetCursorPos(int x, int y)
{
    cursorX = x;
    cursorY = y;
    return 1;
}

/* No cursor images here: every cursor reports a hotspot at its top-left and no bitmaps. */
BOOL GetIconInfo(HANDLE hIcon, ICONINFO *info)
{
    memset(info, 0, sizeof(ICONINFO));
    return 1;
}

UINT GetRawInputDeviceList(RAWINPUTDEVICELIST *list, UINT *count, UINT cbSize)
{
    if (cbSize != sizeof(RAWINPUTDEVICELIST) || count == 0)
        return FAIL;
    if (list == 0) {
        *count = deviceCount;
        return 0;
    }
    if (*count < deviceCount) {
        *count = deviceCount;
        return FAIL;
    }
    memcpy(list, devices, deviceCount * sizeof(RAWINPUTDEVICELIST));
    return deviceCount;
}

static int FindDevice(HANDLE hDevice)
{
    for (UINT i = 0; i < deviceCount; i++)
        if (devices[i].hDevice == hDevice)
            return (int)i;
    return -1;
}

/* Only RIDI_DEVICENAME is served; sizes are in characters, the terminating zero included. */
static UINT DeviceName(HANDLE hDevice, UINT command, void *data, UINT *size, int wide)
{
    int i = FindDevice(hDevice);
    if (i < 0 || command != RIDI_DEVICENAME || size == 0)
        return FAIL;
    UINT needed = (UINT)strlen(names[i]) + 1;
    if (data == 0) {
        *size = needed;
        return 0;
    }
    if (*size < needed) {
        *size = needed;
        return FAIL;
    }
    for (UINT c = 0; c < needed; c++) {
        if (wide)
            ((uint16_t *)data)[c] = (unsigned char)names[i][c];
        else
            ((char *)data)[c] = names[i][c];
    }
    return needed;
}

UINT GetRawInputDeviceInfoW(HANDLE hDevice, UINT command, void *data, UINT *size)
{
    return DeviceName(hDevice, command, data, size, 1);
}

UINT GetRawInputDeviceInfoA(HANDLE hDevice, UINT command, void *data, UINT *size)
{
    return DeviceName(hDevice, command, data, size, 0);
}

/* Only the generic mouse (usage page 1, usage 2) registration is kept. */
BOOL RegisterRawInputDevices(const RAWINPUTDEVICE *list, UINT count, UINT cbSize)
{
    if (cbSize != sizeof(RAWINPUTDEVICE))
        return 0;
    for (UINT i = 0; i < count; i++)
        if (list[i].usUsagePage == 1 && list[i].usUsage == 2)
            mouseTarget = (list[i].dwFlags & RIDEV_REMOVE) ? 0 : list[i].hwndTarget;
    return 1;
}

UINT GetRawInputData(HANDLE hRawInput, UINT command, void *data, UINT *size, UINT cbSizeHeader)
{
    uintptr_t handle = (uintptr_t)hRawInput;
    UINT slot = (UINT)(handle % MAXRECORDS);
    if (handle < FIRSTRECORD || recordHandles[slot] != handle || cbSizeHeader != sizeof(RAWINPUTHEADER) || size == 0)
        return FAIL;
    UINT needed;
    if (command == RID_INPUT)
        needed = sizeof(RAWINPUT);
    else if (command == RID_HEADER)
        needed = sizeof(RAWINPUTHEADER);
    else
        return FAIL;
    if (data == 0) {
        *size = needed;
        return 0;
    }
    if (*size < needed)
        return FAIL;
    memcpy(data, &records[slot], needed);
    return needed;
}

/* --- the stand-in's own calls --- */

void SdgtStub_ClearDevices(void)
{
    deviceCount = 0;
}

/* Adds a raw-input device (type 0 is a mouse) with the given handle and device name. */
BOOL SdgtStub_AddDevice(HANDLE hDevice, UINT type, const char *name)
{
    if (deviceCount >= MAXDEVICES)
        return 0;
    devices[deviceCount].hDevice = hDevice;
    devices[deviceCount].dwType = type;
    strncpy(names[deviceCount], name ? name : "", MAXNAME - 1);
    names[deviceCount][MAXNAME - 1] = 0;
    deviceCount++;
    return 1;
}

/*
 * Queues one mouse record and returns its HRAWINPUT, the lParam of the WM_INPUT that hands it
 * over. The last MAXRECORDS records stay readable.
 */
HANDLE SdgtStub_QueueMouseInput(HANDLE hDevice, uint16_t flags, uint16_t buttonFlags, int16_t buttonData, int lastX, int lastY)
{
    uintptr_t handle = nextRecord++;
    UINT slot = (UINT)(handle % MAXRECORDS);
    RAWINPUT *r = &records[slot];
    memset(r, 0, sizeof(RAWINPUT));
    r->header.dwType = RIM_TYPEMOUSE;
    r->header.dwSize = sizeof(RAWINPUT);
    r->header.hDevice = hDevice;
    r->mouse.usFlags = flags;
    r->mouse.u.s.usButtonFlags = buttonFlags;
    r->mouse.u.s.usButtonData = (uint16_t)buttonData;
    r->mouse.lLastX = lastX;
    r->mouse.lLastY = lastY;
    recordHandles[slot] = handle;
    return (HANDLE)handle;
}

/* The window registered for raw mouse input, or 0 when none is. */
HANDLE SdgtStub_MouseTarget(void)
{
    return mouseTarget;
}

/* The ShowCursor display count: below 0 the system cursor is hidden. */
int SdgtStub_CursorCount(void)
{
    return cursorCount;
}
