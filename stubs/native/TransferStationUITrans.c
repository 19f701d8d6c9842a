/* Stand-in for TransferStationUITrans.dll, the transfer station's (018) link to its host services: the
   message-centre IPC, the file service that sends and receives files to and from phones and pads, the
   user's save folders, the terms agreement, the drag-out engine and the usage reports. The phones and pads
   near are those listed in TRANSFERSTATION_DEVICES ("id,name,type" entries separated by ";", type 0 phone,
   1 pad; unset: none); a send to one of them is answered at once with the finished progress, counting the
   files that exist as sent. The save folders are <base>/TransferStation/<user>/db and
   .../files, created on request, <base> being $TRANSFERSTATION_DIR or else $HOME. The terms gate answers
   "not agreed" unless TRANSFERSTATION_AGREED=1; TRANSFERSTATION_IT=1 marks the IT edition. Each call to
   the IPC, drag and report side is appended to the file named by STANDIN_TRACE when that is set.
   Strings are UTF-16. */
#include <pwd.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>
#include "utf16.h"
#include "trace.h"

#define MAX_DEVICE_NUM 16

typedef struct { int deviceCount; void *devices[MAX_DEVICE_NUM]; } DevicesInfoList;
typedef struct { uint16_t *deviceId; uint16_t *deviceName; int deviceType; } SingleDeviceInfo;
typedef struct {
    const uint16_t *allFilePath; int fileNum;
    const uint16_t *text; int textNum;
    const uint16_t *html; int htmlNum;
    const uint16_t *qqFormat; int qqFormatNum;
} DragDropParam;

typedef void (*int_callback_t)(int);
typedef void (*text_callback_t)(const uint16_t *);
typedef void (*device_callback_t)(DevicesInfoList);

static int_callback_t wnd_show;
static text_callback_t wnd_show_file, send_files, recieve_files, find_save_file, find_device_type, recieve_progress;
static device_callback_t wnd_show_device;
static int ipc_inited, report_inited;
static SingleDeviceInfo devices[MAX_DEVICE_NUM];
static int device_count;

STANDIN_TRACE_FUNCTION("TransferStationUITrans")

static void trace_text(const char *name, const uint16_t *text)
{
    char *s = utf16_to_utf8(text);
    trace("%s(%s)", name, s);
    free(s);
}

static int setting_on(const char *name)
{
    const char *v = getenv(name);
    return v && strcmp(v, "1") == 0;
}

static const char *user_name(void)
{
    const char *user = getenv("USER");
    if (user && *user) return user;
    struct passwd *pw = getpwuid(getuid());
    return pw ? pw->pw_name : "user";
}

/* UTF-16 into the caller's buffer of len characters, NUL-terminated. */
static void put_text(uint16_t *buffer, int len, const char *text)
{
    if (!buffer || len <= 0) return;
    uint16_t *w = utf8_to_utf16(text);
    int n = 0;
    while (w[n] && n < len - 1) {
        buffer[n] = w[n];
        n++;
    }
    buffer[n] = 0;
    free(w);
}

static void make_dirs(const char *path)
{
    char buf[1024];
    snprintf(buf, sizeof buf, "%s", path);
    for (char *p = buf + 1; *p; p++) {
        if (*p != '/') continue;
        *p = 0;
        mkdir(buf, 0700);
        *p = '/';
    }
    mkdir(buf, 0700);
}

static void save_dir(uint16_t *buffer, int len, const char *leaf)
{
    const char *base = getenv("TRANSFERSTATION_DIR");
    if (!base || !*base) base = getenv("HOME");
    char path[1024];
    snprintf(path, sizeof path, "%s/TransferStation/%s/%s", base ? base : "/tmp", user_name(), leaf);
    make_dirs(path);
    put_text(buffer, len, path);
}

/* ---- callbacks from the host ---- */

int RegisterWndShowCallback(int_callback_t cb) { wnd_show = cb; return 1; }
int RegisterWndShowFileCallback(text_callback_t cb) { wnd_show_file = cb; return 1; }
int RegisterWndShowDeviceCallback(device_callback_t cb) { wnd_show_device = cb; return 1; }
int RegisterWndShowSendFilesCallback(text_callback_t cb) { send_files = cb; return 1; }
int RegisterWndShowRecieveFilesCallback(text_callback_t cb) { recieve_files = cb; return 1; }
int RegisterWndShowRecieveFindSaveFileCallback(text_callback_t cb) { find_save_file = cb; return 1; }
int RegisterWndShowRecieveFindDeviceTypeCallback(text_callback_t cb) { find_device_type = cb; return 1; }
int RegisterWndShowRecieveFilesProgressCallback(text_callback_t cb) { recieve_progress = cb; return 1; }

/* ---- module, edition and terms ---- */

int InitIPCModule(void) { ipc_inited = 1; trace("InitIPCModule()"); return 1; }

int UninitIPCModule(void)
{
    int was = ipc_inited;
    ipc_inited = 0;
    trace("UninitIPCModule()");
    return was;
}

int IsITVersion(void) { return setting_on("TRANSFERSTATION_IT"); }

int IsAgreeClause(void) { return setting_on("TRANSFERSTATION_AGREED"); }

/* A type the file service can send: an existing file or folder. */
int IsSupportFileType(const uint16_t *path)
{
    char *s = utf16_to_utf8(path);
    struct stat st;
    int ok = *s && stat(s, &st) == 0;
    free(s);
    return ok;
}

/* ---- user and folders ---- */

void GetCurrentUserName(uint16_t *name, int len) { put_text(name, len, user_name()); }
void GetSaveFileDir(uint16_t *dir, int len) { save_dir(dir, len, "files"); }
void GetSaveDbDir(uint16_t *dir, int len) { save_dir(dir, len, "db"); }

/* ---- messages to the message centre, the setting centre and the file service ---- */

void WndShowFinsh(void) { trace("WndShowFinsh()"); }
void SendWindowClose(void) { trace("SendWindowClose()"); }
void SendRecentToMessageUI(void) { trace("SendRecentToMessageUI()"); }
void SendToOpenSettingCenter(void) { trace("SendToOpenSettingCenter()"); }
void SendToOpenUseMachineSkills(void) { trace("SendToOpenUseMachineSkills()"); }
void SendFinishTransferMesseage(void) { trace("SendFinishTransferMesseage()"); }
void SendArrayNumToFilesystem(const uint16_t *num) { trace_text("SendArrayNumToFilesystem", num); }
void SendCanAddArrayNumToFilesystem(const uint16_t *num) { trace_text("SendCanAddArrayNumToFilesystem", num); }
void SendSaveFileToFilesystem(const uint16_t *path) { trace_text("SendSaveFileToFilesystem", path); }

/* Reads the device list from TRANSFERSTATION_DEVICES again. */
static void load_devices(void)
{
    for (int i = 0; i < device_count; i++) {
        free(devices[i].deviceId);
        free(devices[i].deviceName);
    }
    device_count = 0;
    const char *setting = getenv("TRANSFERSTATION_DEVICES");
    char *list = strdup(setting ? setting : ""), *rest = list, *entry;
    while ((entry = strsep(&rest, ";")) && device_count < MAX_DEVICE_NUM) {
        char *id = strsep(&entry, ","), *name = strsep(&entry, ",");
        if (!*id || !name || !entry) continue;
        devices[device_count].deviceId = utf8_to_utf16(id);
        devices[device_count].deviceName = utf8_to_utf16(name);
        devices[device_count].deviceType = atoi(entry);
        device_count++;
    }
    free(list);
}

static int device_known(const char *id)
{
    int known = 0;
    for (int i = 0; i < device_count && !known; i++) {
        char *s = utf16_to_utf8(devices[i].deviceId);
        known = strcmp(s, id) == 0;
        free(s);
    }
    return known;
}

/* The file service answers with the devices it can reach. */
void SendDeviceGetToFilesystem(void)
{
    DevicesInfoList list;
    memset(&list, 0, sizeof list);
    load_devices();
    list.deviceCount = device_count;
    for (int i = 0; i < device_count; i++) list.devices[i] = &devices[i];
    trace("SendDeviceGetToFilesystem() -> %d devices", device_count);
    if (wnd_show_device) wnd_show_device(list);
}

/* A send, "path>>...>>type///deviceId": to a listed device each existing path is sent (its size counted),
   a missing one fails; to another device all fail. Answered with "finished:size:sent:failed:0:0". */
void SendFileInfoAllToFilesystem(const uint16_t *message)
{
    trace_text("SendFileInfoAllToFilesystem", message);
    char *s = utf16_to_utf8(message), *id = strstr(s, "///");
    if (!id) {
        free(s);
        return;
    }
    *id = 0;
    id += 3;
    char *end = strstr(id, "///");
    if (end) *end = 0;
    int known = device_known(id), sent = 0, failed = 0;
    long long size = 0;
    char *last = s, *piece;
    while ((piece = strstr(last, ">>"))) {
        *piece = 0;
        struct stat st;
        if (known && *last && stat(last, &st) == 0) {
            sent++;
            if (S_ISREG(st.st_mode)) size += st.st_size;
        } else if (*last) {
            failed++;
        }
        last = piece + 2;
    }
    free(s);
    char answer[128];
    snprintf(answer, sizeof answer, "1:%lld:%d:%d:0:0", size, sent, failed);
    trace("send progress %s", answer);
    if (send_files) {
        uint16_t *w = utf8_to_utf16(answer);
        send_files(w);
        free(w);
    }
}

/* ---- drag out ---- */

int ExecuteDragDrop(DragDropParam param)
{
    char *files = utf16_to_utf8(param.allFilePath), *text = utf16_to_utf8(param.text);
    trace("ExecuteDragDrop(files %d \"%s\", text %d \"%s\", html %d, qqFormat %d)", param.fileNum, files,
          param.textNum, text, param.htmlNum, param.qqFormatNum);
    free(files);
    free(text);
    return 1;
}

/* ---- usage reports ---- */

void InitTransferStationDataReport(void) { report_inited = 1; trace("InitTransferStationDataReport()"); }

void SendTransferStationDataReport(int id, const uint16_t *msg, int length)
{
    char *s = utf16_to_utf8(msg);
    trace("SendTransferStationDataReport(%d, %s, %d)%s", id, s, length, report_inited ? "" : " before init");
    free(s);
}
