/* Stand-in for the Windows kernel32 entry points that the program calls (see App.config dllmap). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <string.h>
#include <strings.h>

/* A library that this stand-in provides (w3dbav78.dll) loads as this library; others by dlopen. */
void *LoadLibrary(const char *name)
{
    const char *base = strrchr(name, '/') ? strrchr(name, '/') + 1 : name;
    Dl_info self;
    if (!strcasecmp(base, "w3dbav78.dll") && dladdr((void *)LoadLibrary, &self)) name = self.dli_fname;
    return dlopen(name, RTLD_NOW);
}

int FreeLibrary(void *module) { return module && dlclose(module) == 0; }
