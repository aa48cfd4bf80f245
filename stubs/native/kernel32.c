/*
 * Stand-in for Windows kernel32's LoadLibrary, for running and testing the app on Linux.
 * GarbenixEGMapper.LibraryExists() calls [DllImport("kernel32")] LoadLibrary(string) with no
 * CharSet: Mono passes the name as a UTF-8 char*. The stand-in loads lib<name>.so, first from
 * the folder of this libkernel32.so, then through the normal search path, and answers NULL
 * when there is none, as LoadLibrary does for a missing DLL (also when the file was removed
 * after the process had loaded it).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

void *LoadLibrary(const char *name) {
    char path[4096];
    Dl_info self;
    if (!name || !*name) return NULL;
    if (dladdr((void *)LoadLibrary, &self) && self.dli_fname && strrchr(self.dli_fname, '/')) {
        int dir = (int)(strrchr(self.dli_fname, '/') - self.dli_fname);
        snprintf(path, sizeof path, "%.*s/lib%s.so", dir, self.dli_fname, name);
        void *lib = access(path, F_OK) == 0 ? dlopen(path, RTLD_NOW) : NULL;
        if (lib) return lib;
    }
    snprintf(path, sizeof path, "lib%s.so", name);
    return dlopen(path, RTLD_NOW);
}
