/* Stands in for the Windows API calls of CardReader (kernel32 GetNativeSystemInfo, user32
   ShowWindowAsync and SetForegroundWindow), which Mono lacks; CardReader.exe.config maps them here. */
#include <stdint.h>
#include <string.h>
#include <unistd.h>
#include <sys/utsname.h>

typedef struct {
    unsigned short wProcessorArchitecture, wReserved;
    unsigned int dwPageSize;
    void *lpMinimumApplicationAddress, *lpMaximumApplicationAddress;
    uintptr_t dwActiveProcessorMask;
    unsigned int dwNumberOfProcessors, dwProcessorType, dwAllocationGranularity;
    unsigned short wProcessorLevel, wProcessorRevision;
} SYSTEM_INFO;

/* Architecture numbers as Windows gives them: x86 0, ARM 5, x64 9, ARM64 12. */
void GetNativeSystemInfo(SYSTEM_INFO *info)
{
    struct utsname u;
    memset(info, 0, sizeof *info);
    uname(&u);
    if (!strcmp(u.machine, "x86_64"))
        info->wProcessorArchitecture = 9;
    else if (!strcmp(u.machine, "aarch64"))
        info->wProcessorArchitecture = 12;
    else if (!strncmp(u.machine, "arm", 3))
        info->wProcessorArchitecture = 5;
    else if (u.machine[0] != 'i' || strcmp(u.machine + 2, "86"))
        info->wProcessorArchitecture = 0xffff;
    info->dwPageSize = (unsigned int)sysconf(_SC_PAGESIZE);
    info->dwNumberOfProcessors = (unsigned int)sysconf(_SC_NPROCESSORS_ONLN);
}

/* There is one window system here and the program's window is already shown: report success. */
int ShowWindowAsync(void *hWnd, int nCmdShow)
{
    return 1;
}

int SetForegroundWindow(void *hWnd)
{
    return 1;
}
