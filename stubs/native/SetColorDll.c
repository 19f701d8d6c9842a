/* Stand-in for SetColorDll.dll, the product's native display-colour library (graphics-driver colour
   calls): it keeps the display's colour state in memory so values set can be read back, and applies
   colour calls only between EnterColorObject and ExitColorObject (1 = applied, 0 = not). Each call is
   appended to the file named by STANDIN_TRACE when that is set. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include "trace.h"

static struct {
    int in_object;          /* between EnterColorObject and ExitColorObject */
    int logger_stopped;
    int enhance;
    unsigned color_temp, color_blue;
    float gain_r, gain_g, gain_b;
    unsigned eye_protect;
    double blue_protect;
} color = { 0, 0, 0, 0, 0, 1.0f, 1.0f, 1.0f, 0, 0.0 };

STANDIN_TRACE_FUNCTION("SetColorDll")

void StopLogger(void)
{
    color.logger_stopped = 1;
    trace("StopLogger()");
}

void EnterColorObject(void)
{
    color.in_object = 1;
    trace("EnterColorObject()");
}

void ExitColorObject(void)
{
    color.in_object = 0;
    trace("ExitColorObject()");
}

int SetColorEnhance(int bEnhance)
{
    if (color.in_object) color.enhance = bEnhance != 0;
    trace("SetColorEnhance(%d) = %d", bEnhance != 0, color.in_object);
    return color.in_object;
}

int SetColorAdjust(unsigned uColorTemp, unsigned uColorBlue)
{
    if (color.in_object) { color.color_temp = uColorTemp; color.color_blue = uColorBlue; }
    trace("SetColorAdjust(%u, %u) = %d", uColorTemp, uColorBlue, color.in_object);
    return color.in_object;
}

int SetTemperatureForNvidia(float r, float g, float b, unsigned eyeProtectValue, double currentBlueProtect)
{
    if (color.in_object) {
        color.gain_r = r; color.gain_g = g; color.gain_b = b;
        color.eye_protect = eyeProtectValue; color.blue_protect = currentBlueProtect;
    }
    trace("SetTemperatureForNvidia(%g, %g, %g, %u, %g) = %d", r, g, b, eyeProtectValue, currentBlueProtect,
          color.in_object);
    return color.in_object;
}

/* Further calls of MonitorManageStart (022) and LCDAssistant (034). SetTemperature answers like
   SetColorAdjust; the AMD, white-point and colour-field calls return the ResultT codes their callers
   compare with (0 = done, 2 = not initialised: outside the colour object or before InitAdlGamut /
   InitWhitePointInfo). */
#include <dirent.h>
#include <string.h>

static struct {
    int adl_gamut;
    int white_point_info;
    int white_point_amd, white_point_intel;
    char golden_data[1024];
    int field_mode;
    char field_icc[260], field_check_icc[260];
} display = { 0, 0, 0, 0, "", -1, "", "" };

int SetTemperature(unsigned uColorTemp, unsigned uColorBlue)
{
    if (color.in_object) { color.color_temp = uColorTemp; color.color_blue = uColorBlue; }
    trace("SetTemperature(%u, %u) = %d", uColorTemp, uColorBlue, color.in_object);
    return color.in_object;
}

void InitAdlGamut(void)
{
    display.adl_gamut = 1;
    trace("InitAdlGamut()");
}

void UninitAdlGamut(void)
{
    display.adl_gamut = 0;
    trace("UninitAdlGamut()");
}

int SetTemperatureForAMD(float r, float g, float b, unsigned colorBlue, double protectValue)
{
    int ok = color.in_object && display.adl_gamut;
    if (ok) {
        color.gain_r = r; color.gain_g = g; color.gain_b = b;
        color.color_blue = colorBlue; color.blue_protect = protectValue;
    }
    trace("SetTemperatureForAMD(%g, %g, %g, %u, %g) = %d", r, g, b, colorBlue, protectValue, ok ? 0 : 2);
    return ok ? 0 : 2;
}

int SetWhitePointGoldenData(const char *goldenData)
{
    snprintf(display.golden_data, sizeof display.golden_data, "%s", goldenData ? goldenData : "");
    trace("SetWhitePointGoldenData(%s)", display.golden_data);
    return 0;
}

int InitWhitePointInfo(void)
{
    display.white_point_info = color.in_object && display.golden_data[0] != 0;
    trace("InitWhitePointInfo() = %d", display.white_point_info ? 0 : 2);
    return display.white_point_info ? 0 : 2;
}

static int set_white_point(int *state, int value, const char *name)
{
    int ok = color.in_object && display.white_point_info;
    if (ok) *state = value;
    trace("%s() = %d", name, ok ? 0 : 2);
    return ok ? 0 : 2;
}

int SetWhitePointForAmd(void) { return display.adl_gamut ? set_white_point(&display.white_point_amd, 1, "SetWhitePointForAmd") : 2; }
int ResetWhitePointForAmd(void) { return display.adl_gamut ? set_white_point(&display.white_point_amd, 0, "ResetWhitePointForAmd") : 2; }
int SetWhitePointForIntel(void) { return set_white_point(&display.white_point_intel, 1, "SetWhitePointForIntel"); }
int ResetWhitePointForIntel(void) { return set_white_point(&display.white_point_intel, 0, "ResetWhitePointForIntel"); }

int SetColorFieldMode(int mode, const char *iccFilePath, const char *iccCheckFilePath)
{
    display.field_mode = mode;
    snprintf(display.field_icc, sizeof display.field_icc, "%s", iccFilePath ? iccFilePath : "");
    snprintf(display.field_check_icc, sizeof display.field_check_icc, "%s", iccCheckFilePath ? iccCheckFilePath : "");
    trace("SetColorFieldMode(%d, %s, %s) = 0", mode, display.field_icc, display.field_check_icc);
    return 0;
}

/* Physical monitors: STANDIN_MONITOR_COUNT when set, else the connected DRM connectors of this machine. */
int GetPhyMonitorCount(void)
{
    const char *env = getenv("STANDIN_MONITOR_COUNT");
    int count = 0;
    if (env) {
        count = atoi(env);
    } else {
        DIR *dir = opendir("/sys/class/drm");
        struct dirent *e;
        while (dir && (e = readdir(dir))) {
            char path[512], status[32] = "";
            snprintf(path, sizeof path, "/sys/class/drm/%s/status", e->d_name);
            FILE *f = fopen(path, "r");
            if (!f) continue;
            if (fgets(status, sizeof status, f) && strncmp(status, "connected", 9) == 0) count++;
            fclose(f);
        }
        if (dir) closedir(dir);
    }
    trace("GetPhyMonitorCount() = %d", count);
    return count;
}
