/* Stand-in for BasicSdk.dll, the product's native device SDK: GetDeviceType answers this machine's model
   name, from STANDIN_DEVICE_TYPE when set, else the DMI product name, else empty. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

void GetDeviceType(char *deviceType, int len)
{
    char name[256] = "";
    const char *set = getenv("STANDIN_DEVICE_TYPE");
    if (set) {
        snprintf(name, sizeof name, "%s", set);
    } else {
        FILE *f = fopen("/sys/class/dmi/id/product_name", "r");
        if (f) {
            if (!fgets(name, sizeof name, f)) name[0] = 0;
            name[strcspn(name, "\r\n")] = 0;
            fclose(f);
        }
    }
    if (deviceType && len > 0) snprintf(deviceType, (size_t)len, "%s", name);
}
