/* Stand-in for WeLookUITrans.dll, the product's native side of the screen and camera recorder: the
   message-centre/phone IPC, the registry settings and the recorder engine (capture devices, encoder,
   phone stream). It keeps the settings and recorder state in memory (the saved settings in the file
   named by STANDIN_STATE when set), offers one microphone, one speaker and the cameras under
   /dev/video*, renders frames from the background set (grey without one, see-through when set transparent), and writes no video.
   The terms gate answers "not agreed" unless WELOOK_AGREED=1; WELOOK_TOB=1 marks a business edition;
   WELOOK_SAVE_PATH sets the screenshot save path; WELOOK_SMART_QUICK_RECORD=1 marks that feature.
   Each call to the IPC/report side is appended to the file named by STANDIN_TRACE when that is set. */
#include <arpa/inet.h>
#include <dirent.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <time.h>
#include <unistd.h>
#include "utf16.h"
#include "trace.h"

typedef void (*callback_t)(void);
typedef void (*recv_ip_t)(const uint16_t *msg);

typedef struct { int bkModel, recordModel, selectMic, selectSpeaker; } RecordSetting;
typedef struct { const uint16_t *id, *name; int isDefault; } Device;
typedef struct { int vLeft, vTop, vWidth, vHeight, vQb, vBitRate, vFrameRate, vEncId; const uint16_t *output;
                 int recorderModel; Device aMic, aSpeaker, camera; const uint16_t *model; } RecorderSetting;
typedef struct { uint16_t id[256]; uint8_t name[256]; int isDefault; } RecorderDevice;
typedef struct { int recordType, audioMode, cameraSelect, bkMode, entryMode; } WeLookStartModeMsg;

enum { MAX_CAMERAS = 8, OPTION_LENGTH = 68, OPTION_WIDTH = 640, OPTION_HEIGHT = 360, OPTION_FPS = 30,
       RECORDER_CAMERAS = 1 };

static callback_t wnd_close, wnd_freetouch, mirror_start, phone_stop;
static recv_ip_t recv_ip;
static RecordSetting saved;
static RecorderDevice devices[MAX_CAMERAS];
static char options[OPTION_LENGTH];
static int rec_inited, rec_started, rec_paused, rec_width, rec_height, rec_model;
static int cam_inited, cam_started, cam_width, cam_height, cam_fps, bk_transparent = 1;
static uint8_t *background, *cam_frame, *rec_frame, *pixels;
static struct timespec cam_start_time;
static int phone_socket = -1;

STANDIN_TRACE_FUNCTION("WeLookUITrans")

static int setting_on(const char *name)
{
    const char *v = getenv(name);
    return v && strcmp(v, "1") == 0;
}

__attribute__((constructor)) static void load_state(void)
{
    const char *path = getenv("STANDIN_STATE");
    FILE *f = path ? fopen(path, "rb") : NULL;
    if (!f) return;
    if (fread(&saved, sizeof saved, 1, f) != 1) memset(&saved, 0, sizeof saved);
    fclose(f);
}

/* ---- message centre, phone and settings ---- */

void RegisterWndCloseCallback(callback_t cb) { wnd_close = cb; }
void RegisterWndFreetouchCallback(callback_t cb) { wnd_freetouch = cb; }
void RegisterHwMirrorStartCallback(callback_t cb) { mirror_start = cb; }
void RegisterRecvIpMsgCallback(recv_ip_t cb) { recv_ip = cb; }

void SendToMessageCenterUi(const uint16_t *fileName)
{
    char *s = utf16_to_utf8(fileName);
    trace("SendToMessageCenterUi(%s)", s);
    free(s);
}

void NotifyTransferUI(const uint16_t *fileName, int length)
{
    char *s = utf16_to_utf8(fileName);
    trace("NotifyTransferUI(%s, %d)", s, length);
    free(s);
}

void SendToPhone(int port) { trace("SendToPhone(%d)", port); }

int NotifyIPCReady(void) { trace("NotifyIPCReady()"); return 1; }

int GetScreenshotSavePath(uint8_t *value, int length)
{
    const char *path = getenv("WELOOK_SAVE_PATH");
    if (!path || !*path) return 0;
    utf8_to_utf16_buffer(value, length, path);
    return 1;
}

int GetDefaultPath(uint8_t *value, int length)
{
    char path[1024];
    const char *home = getenv("HOME");
    snprintf(path, sizeof path, "%s/Videos", home ? home : "/tmp");
    utf8_to_utf16_buffer(value, length, path);
    return 1;
}

int CheckHwMirrorExists(void) { return 0; }

int IsSupportSmartQuickRecord(void) { return setting_on("WELOOK_SMART_QUICK_RECORD"); }

int IsUnHaveSmartQuickRecordEntrance(void) { return !setting_on("WELOOK_SMART_QUICK_RECORD"); }

int IsComsumerTypeToB(void) { return setting_on("WELOOK_TOB"); }

int IsAgreeClause(void) { return setting_on("WELOOK_AGREED"); }

void SetWeLookRegistrySetting(RecordSetting setting)
{
    saved = setting;
    const char *path = getenv("STANDIN_STATE");
    FILE *f = path ? fopen(path, "wb") : NULL;
    if (!f) return;
    fwrite(&saved, sizeof saved, 1, f);
    fclose(f);
}

void GetWeLookRegistrySetting(RecordSetting *setting) { *setting = saved; }

void GetRegistrySetting(int *micSound, int *systemSound)
{
    *micSound = saved.selectMic;
    *systemSound = saved.selectSpeaker;
}

void ReportDataOnRecoderMode(WeLookStartModeMsg info)
{
    trace("ReportDataOnRecoderMode(%d, %d, %d, %d, %d)", info.recordType, info.audioMode, info.cameraSelect,
          info.bkMode, info.entryMode);
}

void ReportDataOnFilePathChecking(int accessFile) { trace("ReportDataOnFilePathChecking(%d)", accessFile); }

/* ---- capture devices ---- */

static void set_device(RecorderDevice *d, const char *id, const char *name)
{
    memset(d, 0, sizeof *d);
    uint16_t *w = utf8_to_utf16(id);
    for (int i = 0; w[i] && i < 255; i++) d->id[i] = w[i];
    free(w);
    snprintf((char *)d->name, sizeof d->name, "%s", name);
    d->isDefault = 1;
}

int RecorderGetMics(RecorderDevice **list)
{
    set_device(&devices[0], "mic0", "Microphone");
    *list = devices;
    return 1;
}

int RecorderGetSpeakers(RecorderDevice **list)
{
    set_device(&devices[0], "speaker0", "Speakers");
    *list = devices;
    return 1;
}

int RecorderGetCameras(RecorderDevice **list)
{
    int n = 0;
    DIR *dir = opendir("/dev");
    struct dirent *e;
    while (dir && (e = readdir(dir)) && n < MAX_CAMERAS) {
        if (strncmp(e->d_name, "video", 5) != 0) continue;
        char path[300], name[256] = "";
        snprintf(path, sizeof path, "/sys/class/video4linux/%s/name", e->d_name);
        FILE *f = fopen(path, "r");
        if (f) {
            if (!fgets(name, sizeof name, f)) name[0] = 0;
            name[strcspn(name, "\r\n")] = 0;
            fclose(f);
        }
        set_device(&devices[n++], e->d_name, *name ? name : e->d_name);
    }
    if (dir) closedir(dir);
    *list = devices;
    return n;
}

int RecorderGetCameraOptions(const uint16_t *cameraName, char **list, int *num)
{
    (void)cameraName;
    snprintf(options, sizeof options, "RGB32 min s=%dx%d fps=%d max s=%dx%d fps=%d",
             OPTION_WIDTH, OPTION_HEIGHT, OPTION_FPS, OPTION_WIDTH, OPTION_HEIGHT, OPTION_FPS);
    *list = options;
    *num = 1;
    return 0;
}

int InspectMicrophoneCapturer(void) { return 0; }
int InspectSpeakerCapturer(void) { return 0; }
int InspectCameraCapturer(void) { return cam_started ? 0 : 1; }

/* ---- frames ---- */

static uint8_t *grey_frame(uint8_t *frame, int width, int height)
{
    size_t len = (size_t)width * height * 4;
    frame = realloc(frame, len);
    memset(frame, 0x80, len);
    for (size_t i = 3; i < len; i += 4) frame[i] = 0xFF;
    return frame;
}

static void render_camera(void)
{
    size_t len = (size_t)cam_width * cam_height * 4;
    cam_frame = grey_frame(cam_frame, cam_width, cam_height);
    if (background) memcpy(cam_frame, background, len);
    if (!bk_transparent)
        for (size_t i = 3; i < len; i += 4) cam_frame[i] = 0;
}

/* ---- camera ---- */

int CameraInit(RecorderSetting *setting)
{
    if (setting->vWidth <= 0 || setting->vHeight <= 0) return 1;
    cam_width = setting->vWidth;
    cam_height = setting->vHeight;
    cam_fps = setting->vFrameRate > 0 ? setting->vFrameRate : OPTION_FPS;
    free(background);
    background = NULL;
    cam_inited = 1;
    return 0;
}

int CameraSetBackground(const uint8_t *bgra, int isTransparent)
{
    if (!cam_inited) return 1;
    free(background);
    background = NULL;
    if (bgra) {
        size_t len = (size_t)cam_width * cam_height * 4;
        background = malloc(len);
        memcpy(background, bgra, len);
    }
    bk_transparent = isTransparent;
    return 0;
}

int CameraStart(void)
{
    if (!cam_inited) return 1;
    cam_started = 1;
    clock_gettime(CLOCK_MONOTONIC, &cam_start_time);
    return 0;
}

int CameraStop(void)
{
    cam_started = 0;
    return 0;
}

int64_t CameraAcquireFrameCount(void)
{
    if (!cam_started) return 0;
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    double seconds = (now.tv_sec - cam_start_time.tv_sec) + (now.tv_nsec - cam_start_time.tv_nsec) / 1e9;
    return (int64_t)(seconds * cam_fps);
}

/* The camera frame at the option size. */
int RecorderAcquireVideoFrame(uint8_t **buffer, int *length)
{
    if (!cam_started) return 1;
    render_camera();
    *buffer = cam_frame;
    *length = cam_width * cam_height * 4;
    return 0;
}

/* The camera frame scaled to width x height. */
int CameraAcquirePixels(uint8_t **buffer, int width, int height)
{
    if (!cam_started || width <= 0 || height <= 0) return 1;
    render_camera();
    pixels = realloc(pixels, (size_t)width * height * 4);
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++)
            memcpy(pixels + ((size_t)y * width + x) * 4,
                   cam_frame + ((size_t)(y * cam_height / height) * cam_width + x * cam_width / width) * 4, 4);
    *buffer = pixels;
    return 0;
}

/* The recording's current frame: the camera in camera-only mode, else the screen at its size. */
int CameraAcquireFrame(uint8_t **buffer, int *length)
{
    if (!rec_inited) return 1;
    if (rec_model == RECORDER_CAMERAS) return RecorderAcquireVideoFrame(buffer, length);
    rec_frame = grey_frame(rec_frame, rec_width, rec_height);
    *buffer = rec_frame;
    *length = rec_width * rec_height * 4;
    return 0;
}

/* ---- recorder ---- */

int RecorderInit2(RecorderSetting *setting)
{
    if (setting->vWidth <= 0 || setting->vHeight <= 0 || !setting->output) return 1;
    rec_width = setting->vWidth;
    rec_height = setting->vHeight;
    rec_model = setting->recorderModel;
    rec_inited = 1;
    return 0;
}

int RecorderStart(void)
{
    if (!rec_inited) return 1;
    rec_started = 1;
    rec_paused = 0;
    return 0;
}

int RecorderPause(void)
{
    if (!rec_started || rec_paused) return 1;
    rec_paused = 1;
    return 0;
}

int RecorderResume(void)
{
    if (!rec_started || !rec_paused) return 1;
    rec_paused = 0;
    return 0;
}

int RecorderStop(void)
{
    rec_started = 0;
    rec_paused = 0;
    return 0;
}

void RecorderRelease(void) { rec_inited = 0; }

/* ---- phone stream: listens on a free port for the phone and reports that port ---- */

int StartPhoneScreenRecording(const uint16_t *iPv4Addr, int *port, int speaker, callback_t onStop)
{
    char *ip = utf16_to_utf8(iPv4Addr);
    struct sockaddr_in addr = { .sin_family = AF_INET, .sin_port = htons((uint16_t)*port) };
    socklen_t size = sizeof addr;
    int ok = inet_pton(AF_INET, ip, &addr.sin_addr) == 1;
    addr.sin_addr.s_addr = htonl(INADDR_ANY);
    int s = ok ? socket(AF_INET, SOCK_STREAM, 0) : -1;
    ok = s >= 0 && bind(s, (struct sockaddr *)&addr, sizeof addr) == 0 && listen(s, 1) == 0
         && getsockname(s, (struct sockaddr *)&addr, &size) == 0;
    if (ok) {
        phone_socket = s;
        phone_stop = onStop;
        *port = ntohs(addr.sin_port);
    } else if (s >= 0) {
        close(s);
    }
    trace("StartPhoneScreenRecording(%s, %d, %d) = %d", ip, *port, speaker, ok);
    free(ip);
    return ok;
}

void StopPhoneScreenRecording(void)
{
    trace("StopPhoneScreenRecording()");
    if (phone_socket < 0) return;
    close(phone_socket);
    phone_socket = -1;
    if (phone_stop) phone_stop();
}
