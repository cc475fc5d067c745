/* Stand-in for the Windows user32 and Mpr (network browsing) entry points the UI calls (see
   App.config dllmap), plus the kernel32 thread id CenterWinDialog uses (weak, so a kernel32
   stand-in may define it instead). The windows are Mono's own, not Win32 windows:
   class longs are kept in a table per window handle and thread window lists are empty. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/syscall.h>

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

/* An icon handle from Mono's Bitmap.GetHicon is a libgdiplus image, so it is freed as one. */
int DestroyIcon(void *icon)
{
    int (*dispose)(void *) = (int (*)(void *))dlsym(RTLD_DEFAULT, "GdipDisposeImage");
    return dispose && dispose(icon) == 0;
}

/* No Win32 windows belong to the thread, so the callback is never called. */
int EnumThreadWindows(int tid, int (*cb)(void *, void *), void *lp) { return 1; }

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
