/* Stand-in for BasicLib.dll, the product's native device-information library: it answers from this
   machine (chassis type, display adapter from PCI, language from LANG). The device model is
   STANDIN_DEVICE_TYPE, else "Generic" (the stand-in device listed in LCDUtil's devices.xml); the display
   adapter can be given as STANDIN_DISPLAY_TYPE (-1 none, 0 Intel, 1 AMD, 2 Qualcomm, 3 new AMD,
   4 NVIDIA). Data reports are kept in memory. Each call is appended to the file named by STANDIN_TRACE
   when that is set. */
#include <dirent.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "trace.h"

static int report_count;
static char last_report[256];

STANDIN_TRACE_FUNCTION("BasicLib")

static int read_hex(const char *path)
{
    FILE *f = fopen(path, "r");
    unsigned v = 0;
    if (!f) return -1;
    if (fscanf(f, "%x", &v) != 1) v = 0;
    fclose(f);
    return (int)v;
}

/* SMBIOS chassis types 3-7, 15, 16, 24 and 35 are desktops. */
unsigned char IsDesktopComputer(void)
{
    FILE *f = fopen("/sys/class/dmi/id/chassis_type", "r");
    int type = 0;
    if (f) { if (fscanf(f, "%d", &type) != 1) type = 0; fclose(f); }
    return (type >= 3 && type <= 7) || type == 15 || type == 16 || type == 24 || type == 35;
}

/* No monitor of the product's own is attached here. */
unsigned char IsHaveHWMonitor(void) { return 0; }

void GetDeviceType(char *deviceType, int len)
{
    const char *type = getenv("STANDIN_DEVICE_TYPE");
    if (deviceType && len > 0) snprintf(deviceType, len, "%s", type ? type : "Generic");
    trace("GetDeviceType() = %s", deviceType);
}

int GetDisplayType(void)
{
    const char *env = getenv("STANDIN_DISPLAY_TYPE");
    int type = -1;
    if (env) {
        type = atoi(env);
    } else {
        DIR *dir = opendir("/sys/bus/pci/devices");
        struct dirent *e;
        while (dir && type == -1 && (e = readdir(dir))) {
            char path[512];
            snprintf(path, sizeof path, "/sys/bus/pci/devices/%s/class", e->d_name);
            if ((read_hex(path) >> 16) != 0x03) continue;
            snprintf(path, sizeof path, "/sys/bus/pci/devices/%s/vendor", e->d_name);
            switch (read_hex(path)) {
            case 0x8086: type = 0; break;
            case 0x1002: type = 1; break;
            case 0x17cb: type = 2; break;
            case 0x10de: type = 4; break;
            }
        }
        if (dir) closedir(dir);
    }
    trace("GetDisplayType() = %d", type);
    return type;
}

void DataReportUpload(const char *code, const char *value)
{
    report_count++;
    snprintf(last_report, sizeof last_report, "%s=%s", code ? code : "", value ? value : "");
    trace("DataReportUpload(%s)", last_report);
}

/* "en_US.UTF-8" gives "en_US"; RET_FALSE (1) when LANG names no language. */
int GetCurrentUserLanguage(char *language, int len)
{
    const char *lang = getenv("LANG");
    size_t n = lang ? strcspn(lang, ".@") : 0;
    if (!lang || n < 2 || strncmp(lang, "C", n) == 0 || strncmp(lang, "POSIX", n) == 0 || (int)n >= len) return 1;
    memcpy(language, lang, n);
    language[n] = 0;
    return 0;
}
