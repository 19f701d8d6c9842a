/* Stand-in for SmartCameraUITrans.dll, the product's native side of the smart-camera filter driver: the
   driver is present unless STANDIN_SMART_CAMERA=0, and the product name is the device model
   STANDIN_DEVICE_TYPE, else "Generic" (as BasicLib.c). The camera effect settings themselves live in the
   registry, where the card reads back what the popup writes. With the driver present, the camera service
   has loaded its algorithm and says so as the real one does, with init_algorithm = 1 under
   HKCU\Software\Galvorio\PCManager\SmartCamera (the popup's toggles wait for it); under Mono that key is
   the file $HOME/.mono/registry/CurrentUser/software/galvorio/pcmanager/smartcamera/values.xml, to which the
   value is added when absent. Each call is appended to the file named by STANDIN_TRACE when that is set. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

static void trace(const char *call, const char *result)
{
    const char *path = getenv("STANDIN_TRACE");
    FILE *f = path ? fopen(path, "a") : NULL;
    if (!f) return;
    fprintf(f, "SmartCameraUITrans.%s = %s\n", call, result);
    fclose(f);
}

static void write_init_algorithm(void)
{
    static const char *keys[] = { ".mono", "registry", "CurrentUser", "software", "galvorio", "pcmanager", "smartcamera" };
    static const char *value = "<value name=\"init_algorithm\" type=\"int\">1</value>\n";
    const char *home = getenv("HOME");
    char path[4096], xml[65536] = "";
    if (!home) return;
    int n = snprintf(path, sizeof path, "%s", home);
    for (size_t i = 0; i < sizeof keys / sizeof keys[0]; i++)
    {
        n += snprintf(path + n, sizeof path - n, "/%s", keys[i]);
        mkdir(path, 0755);
    }
    snprintf(path + n, sizeof path - n, "/values.xml");
    FILE *f = fopen(path, "r");
    if (f)
    {
        xml[fread(xml, 1, sizeof xml - 1, f)] = 0;
        fclose(f);
    }
    if (strstr(xml, "name=\"init_algorithm\"")) return;
    char *end = strstr(xml, "</values>");
    f = fopen(path, "w");
    if (!f) return;
    if (end) fprintf(f, "%.*s%s%s", (int)(end - xml), xml, value, end);
    else fprintf(f, "<values>\n%s</values>", value);
    fclose(f);
    trace("init_algorithm", "1");
}

int IsSupportFeature(void)
{
    const char *v = getenv("STANDIN_SMART_CAMERA");
    int support = !(v && strcmp(v, "0") == 0);
    trace("IsSupportFeature()", support ? "1" : "0");
    if (support) write_init_algorithm();
    return support;
}

void GetProductName(char *productName, int size)
{
    const char *name = getenv("STANDIN_DEVICE_TYPE");
    if (productName && size > 0) snprintf(productName, size, "%s", name ? name : "Generic");
    trace("GetProductName()", productName ? productName : "");
}
