/* Stand-in for SmartCameraUITrans.dll, the product's native side of the smart-camera filter driver: the
   driver is present unless STANDIN_SMART_CAMERA=0, and the product name is the device model
   STANDIN_DEVICE_TYPE, else "Generic" (as BasicLib.c). The camera effect settings themselves live in the
   registry, where the card reads back what the popup writes. Each call is appended to the file named by
   STANDIN_TRACE when that is set. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static void trace(const char *call, const char *result)
{
    const char *path = getenv("STANDIN_TRACE");
    FILE *f = path ? fopen(path, "a") : NULL;
    if (!f) return;
    fprintf(f, "SmartCameraUITrans.%s = %s\n", call, result);
    fclose(f);
}

int IsSupportFeature(void)
{
    const char *v = getenv("STANDIN_SMART_CAMERA");
    int support = !(v && strcmp(v, "0") == 0);
    trace("IsSupportFeature()", support ? "1" : "0");
    return support;
}

void GetProductName(char *productName, int size)
{
    const char *name = getenv("STANDIN_DEVICE_TYPE");
    if (productName && size > 0) snprintf(productName, size, "%s", name ? name : "Generic");
    trace("GetProductName()", productName ? productName : "");
}
