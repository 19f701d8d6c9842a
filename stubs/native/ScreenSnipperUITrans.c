/* Stand-in for ScreenSnipperUITrans.dll, the product's link from the screen snipper (054) and the thumbnail
   window (011) to the host process that writes the capture file and shows the thumbnail. There is no host
   here: each message is appended, as one line, to the file named by STANDIN_TRACE when that is set. The
   machine answers: no touch screen, not Windows 11, a Dirac machine when STANDIN_DEVICE_TYPE (the device
   type, as for BasicSdk.c) names one. */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "utf16.h"
#include "trace.h"

typedef void (*WndCloseCallback)(void);
static WndCloseCallback close_callback;
static int logger_started;

STANDIN_TRACE_FUNCTION("ScreenSnipperUITrans")

void *InitCpluLogger(void)
{
    logger_started = 1;
    return &logger_started;
}

unsigned char SupportTouchDevice(void) { return 0; }

unsigned char IsWindows11System(void) { return 0; }

unsigned char CheckDiracMachine(void)
{
    const char *type = getenv("STANDIN_DEVICE_TYPE");
    return type && strstr(type, "Dirac") != NULL;
}

void HideImageThumbnail(void) { trace("HideImageThumbnail()"); }

void SendUICloseMsg(void) { trace("SendUICloseMsg()"); }

/* data: the capture's path in UTF-8, without a terminator. */
void ShowSnipperImageThumbnail(const char *data, int length)
{
    trace("ShowSnipperImageThumbnail(%.*s)", length, data);
}

/* data: "path|<4-byte length>|mapName"; the bitmap lies in the named shared memory. */
void SendBitmapData(const unsigned char *data, int length, int isFreetouch)
{
    const unsigned char *bar = memchr(data, '|', (size_t)length);
    int32_t bitmap_length = 0;
    if (!bar || bar + 6 > data + length) {
        trace("SendBitmapData(<%d bytes, not path|len|name>, %d)", length, isFreetouch);
        return;
    }
    memcpy(&bitmap_length, bar + 1, sizeof bitmap_length);
    const unsigned char *name = bar + 6;
    trace("SendBitmapData(%.*s, %d, %.*s, %d)", (int)(bar - data), (const char *)data, bitmap_length,
          (int)(data + length - name), (const char *)name, isFreetouch);
}

void OpenImageThumbnail(const uint16_t *filename)
{
    char *name = utf16_to_utf8(filename);
    trace("OpenImageThumbnail(%s)", name);
    free(name);
}

void OpenImageThumbnailPath(const uint16_t *filename)
{
    char *name = utf16_to_utf8(filename);
    trace("OpenImageThumbnailPath(%s)", name);
    free(name);
}

void NotifyTransferUI(const uint16_t *filename, int length)
{
    char *name = utf16_to_utf8(filename);
    trace("NotifyTransferUI(%s, %d)", name, length);
    free(name);
}

int RegisterWndCloseCallback(WndCloseCallback callback)
{
    close_callback = callback;
    return 1;
}
