/* Stand-in for the Windows user32 and Mpr (network browsing) entry points the UI calls (see
   App.config dllmap), plus the kernel32 tick count and thread id they are used with (weak, so a
   kernel32 stand-in may define them instead). The windows are Mono's own, not Win32 windows:
   class longs are kept in a table per window handle and thread window lists are empty. */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <sys/syscall.h>

__attribute__((weak)) uint32_t GetTickCount(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (uint32_t)(ts.tv_sec * 1000u + ts.tv_nsec / 1000000);
}

__attribute__((weak)) int GetCurrentThreadId(void) { return (int)syscall(SYS_gettid); }

/* ---- window class longs: remembered per (window, index) ---- */
struct classlong { void *hwnd; int index; int value; struct classlong *next; };
static struct classlong *classlongs;

static struct classlong *find_classlong(void *hwnd, int index, int add)
{
    struct classlong *c;
    for (c = classlongs; c; c = c->next)
        if (c->hwnd == hwnd && c->index == index) return c;
    if (!add) return NULL;
    c = calloc(1, sizeof *c);
    c->hwnd = hwnd; c->index = index; c->next = classlongs; classlongs = c;
    return c;
}

int GetClassLong(void *hwnd, int index)
{
    struct classlong *c = find_classlong(hwnd, index, 0);
    return c ? c->value : 0;
}

/* Returns the previous value, as Windows does. */
int SetClassLong(void *hwnd, int index, int value)
{
    struct classlong *c = find_classlong(hwnd, index, 1);
    int old = c->value;
    c->value = value;
    return old;
}

/* Mono's windows are not reachable from here: nothing is shown or restored; "not previously visible". */
int ShowWindow(void *hwnd, int cmd) { return 0; }

/* No Win32 windows belong to the thread, so the callback is never called. */
int EnumThreadWindows(int tid, int (*cb)(void *, void *), void *lp) { return 1; }

/* ---- last keyboard/mouse input: the X server's idle time (XScreenSaver extension) ---- */
typedef struct { uint32_t cbSize; uint32_t dwTime; } LASTINPUTINFO;
typedef struct { unsigned long window; int state, kind; unsigned long til_or_since, idle, eventMask; } XSSInfo;

int GetLastInputInfo(LASTINPUTINFO *plii)
{
    static void *(*openDisplay)(const char *);
    static void *(*allocInfo)(void);
    static int (*queryInfo)(void *, unsigned long, XSSInfo *);
    static unsigned long (*rootWindow)(void *, int);
    static int (*defaultScreen)(void *);
    static void *display;
    XSSInfo *info;
    int ok;
    if (!plii || plii->cbSize != sizeof *plii) return 0;
    if (!display) {
        void *x11 = dlopen("libX11.so.6", RTLD_LAZY), *xss = dlopen("libXss.so.1", RTLD_LAZY);
        if (!x11 || !xss) return 0;
        openDisplay = dlsym(x11, "XOpenDisplay");
        rootWindow = dlsym(x11, "XRootWindow");
        defaultScreen = dlsym(x11, "XDefaultScreen");
        allocInfo = dlsym(xss, "XScreenSaverAllocInfo");
        queryInfo = dlsym(xss, "XScreenSaverQueryInfo");
        if (!openDisplay || !rootWindow || !defaultScreen || !allocInfo || !queryInfo) return 0;
        display = openDisplay(NULL);
        if (!display) return 0;
    }
    info = allocInfo();
    ok = info && queryInfo(display, rootWindow(display, defaultScreen(display)), info);
    if (ok) plii->dwTime = GetTickCount() - (uint32_t)info->idle;
    free(info);
    return ok ? 1 : 0;
}

/* ---- Mpr network browsing: no network neighbourhood, only this machine as a server ---- */
typedef struct {
    uint32_t dwScope, dwType, dwDisplayType, dwUsage;
    char *lpLocalName, *lpRemoteName, *lpComment, *lpProvider;
} NETRESOURCEA;

struct netenum { int root; int done; };

#define NO_ERROR 0
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_INVALID_PARAMETER 87

/* The root (no resource given) holds this machine; this machine holds nothing browsable. */
uint32_t WNetOpenEnumA(uint32_t scope, uint32_t type, uint32_t usage, NETRESOURCEA *res, void **handle)
{
    struct netenum *e;
    if (!handle) return ERROR_INVALID_PARAMETER;
    e = calloc(1, sizeof *e);
    e->root = res == NULL || res->lpRemoteName == NULL;
    *handle = e;
    return NO_ERROR;
}

uint32_t WNetEnumResourceA(void *handle, uint32_t *count, void *buffer, uint32_t *size)
{
    struct netenum *e = handle;
    char host[256] = "\\\\", *dot;
    NETRESOURCEA *r = buffer;
    size_t need;
    if (!e || !count || !size) return ERROR_INVALID_PARAMETER;
    if (!e->root || e->done) { *count = 0; return ERROR_NO_MORE_ITEMS; }
    gethostname(host + 2, sizeof host - 3);
    host[sizeof host - 1] = 0;
    if ((dot = strchr(host, '.'))) *dot = 0;
    need = sizeof *r + strlen(host) + 1;
    if (*size < need) { *size = need; return ERROR_MORE_DATA; }
    memset(r, 0, sizeof *r);
    r->dwScope = 2;        /* RESOURCE_GLOBALNET */
    r->dwDisplayType = 2;  /* RESOURCEDISPLAYTYPE_SERVER */
    r->dwUsage = 2;        /* RESOURCEUSAGE_CONTAINER */
    r->lpRemoteName = (char *)(r + 1);
    strcpy(r->lpRemoteName, host);
    *count = 1;
    e->done = 1;
    return NO_ERROR;
}

uint32_t WNetCloseEnum(void *handle) { free(handle); return NO_ERROR; }
