/* Stand-in for MessageCenterUITrans.dll, the UI side of the message centre: its logger, the per-user
   settings, usage reports, and the phone link behind the recent-documents and recent-clipboard cards.
   No phone is linked and no clipboard history is kept here, so a refresh request is answered with an
   empty list and a document sync ends with DOC_SYNC_STATUS_FAIL. Settings are kept in memory (a
   setting never set reads as absent). Card status is kept and logged. The privacy statement link is
   $MSGCENTER_PRIVACY_URL (empty when unset). Every call is appended to the file named by STANDIN_TRACE
   when that is set. Strings are UTF-16 where the callers marshal LPWStr, ANSI where they use LPStr. */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "utf16.h"
#include "trace.h"

#define MODULE_DOC 1
#define MODULE_CLIPBOARD 2
#define DOC_REPLY_EVENT_DOC_SYNC 6
#define DOC_REPLY_EVENT_REFRESH 9
#define DOC_SYNC_STATUS_FAIL 2
#define UPDATE_TYPE_DOCUMENT 5
#define MAX_SETTINGS 64

/* The callers' IPC structs are declared with Pack = 1 and passed by value. */
typedef struct __attribute__((packed)) { void *Items[1024]; int32_t ItemsLength; } ListMessage_IPC;
typedef struct __attribute__((packed)) {
    int32_t ID; const uint16_t *Guid; int64_t Timestamp; const uint16_t *TimestampDescription;
    int32_t UpdateType; int32_t Status; const uint16_t *Para;
} DocSyncResult_IPC;

typedef void (*list_cb)(ListMessage_IPC);
typedef void (*sync_result_cb)(DocSyncResult_IPC);
typedef void (*any_cb)(void);

static list_cb refresh_doc, refresh_clipboard;
static sync_result_cb doc_sync_result;
static any_cb update_doc, ui_sync_doc, ui_sync_status_doc, phone_status, phone_status_doc, doc_sync_complete,
    phone_authorize_doc, auto_record_docs, progress_message, update_clipboard, ui_sync_clipboard, wnd_clipboard;
static int doc_card_status, clipboard_card_status;
static char *setting_keys[MAX_SETTINGS];
static int setting_values[MAX_SETTINGS], nsettings;

STANDIN_TRACE_FUNCTION("MessageCenterUITrans")

static void send_empty_list(list_cb cb)
{
    ListMessage_IPC list;
    memset(&list, 0, sizeof list);
    if (cb) cb(list);
}

/* ---- logger and reports ---- */

void Log(int level, const uint16_t *message)
{
    char *m = utf16_to_utf8(message);
    trace("Log(%d, %s)", level, m);
    free(m);
}

void StopLogger(void) { trace("StopLogger()"); }

void DataReport(const char *id, const char *msg)
{
    trace("DataReport(%s, %s)", id ? id : "", msg ? msg : "");
}

/* ---- settings ---- */

static char *setting_key(const uint16_t *path, const uint16_t *item)
{
    char *p = utf16_to_utf8(path), *i = utf16_to_utf8(item);
    char *key = malloc(strlen(p) + strlen(i) + 2);
    sprintf(key, "%s|%s", p, i);
    free(p);
    free(i);
    return key;
}

static int find_setting(const char *key)
{
    for (int i = 0; i < nsettings; i++)
        if (strcmp(setting_keys[i], key) == 0) return i;
    return -1;
}

uint8_t GetCurUserRegistInt(const uint16_t *path, const uint16_t *item, int *value)
{
    char *key = setting_key(path, item);
    int i = find_setting(key);
    trace("GetCurUserRegistInt(%s)", key);
    free(key);
    if (i < 0) return 0;
    *value = setting_values[i];
    return 1;
}

uint8_t SetCurUserRegistInt(const uint16_t *path, const uint16_t *item, int value)
{
    char *key = setting_key(path, item);
    int i = find_setting(key);
    trace("SetCurUserRegistInt(%s, %d)", key, value);
    if (i < 0) {
        if (nsettings == MAX_SETTINGS) { free(key); return 0; }
        i = nsettings++;
        setting_keys[i] = key;
    } else {
        free(key);
    }
    setting_values[i] = value;
    return 1;
}

/* ---- host facts ---- */

uint8_t IsITVersion(void) { return 0; }

uint8_t IsSupportHistoryClipboard(void) { return 1; }

uint8_t GetPrivacyStatementLink(uint8_t *url, int urlLen)
{
    const char *link = getenv("MSGCENTER_PRIVACY_URL");
    uint16_t *w = utf8_to_utf16(link ? link : "");
    size_t n = 0, max = urlLen > 1 ? (size_t)urlLen / 2 - 1 : 0;
    while (w[n]) n++;
    if (n > max) n = max;
    memset(url, 0, (size_t)urlLen);
    memcpy(url, w, n * 2);
    free(w);
    return link != NULL;
}

/* ---- callback registration ---- */

int RegisterRefreshDocCallback(list_cb cb) { refresh_doc = cb; return 1; }
int RegisterUpdateDocCallback(any_cb cb) { update_doc = cb; return 1; }
int RegisterUISyncDocCallback(any_cb cb) { ui_sync_doc = cb; return 1; }
int RegisterUISyncStatusDocCallback(any_cb cb) { ui_sync_status_doc = cb; return 1; }
int RegisterPhoneStatusCallback(any_cb cb) { phone_status = cb; return 1; }
int RegisterPhoneStatusDocCallback(any_cb cb) { phone_status_doc = cb; return 1; }
int RegisterDocSyncResultCallback(sync_result_cb cb) { doc_sync_result = cb; return 1; }
int RegisterDocSyncCompleteCallback(any_cb cb) { doc_sync_complete = cb; return 1; }
int RegisterPhoneAuthorizeResultDocCallback(any_cb cb) { phone_authorize_doc = cb; return 1; }
void RegisterAutoRecordDocsCallback(any_cb cb) { auto_record_docs = cb; }
int RegisterProgressMessageCallback(any_cb cb) { progress_message = cb; return 1; }
int RegisterRefreshClipboardCallback(list_cb cb) { refresh_clipboard = cb; return 1; }
int RegisterUpdateClipboardCallback(any_cb cb) { update_clipboard = cb; return 1; }
int RegisterUISyncClipboardCallback(any_cb cb) { ui_sync_clipboard = cb; return 1; }
int RegisterWndRecentClipboard(any_cb cb) { wnd_clipboard = cb; return 1; }

/* ---- requests from the cards ---- */

void SendRefreshMessageRequire(uint32_t moduleId)
{
    trace("SendRefreshMessageRequire(%u)", moduleId);
    if (moduleId == MODULE_DOC) send_empty_list(refresh_doc);
    else if (moduleId == MODULE_CLIPBOARD) send_empty_list(refresh_clipboard);
}

void SendUICloseTips(const uint16_t *guid)
{
    char *g = utf16_to_utf8(guid);
    trace("SendUICloseTips(%s)", g);
    free(g);
}

void SendDocReply(int reply_event, const uint16_t *para)
{
    char *p = utf16_to_utf8(para);
    trace("SendDocReply(%d, %s)", reply_event, p);
    free(p);
    if (reply_event == DOC_REPLY_EVENT_DOC_SYNC && doc_sync_result) {
        DocSyncResult_IPC result;
        memset(&result, 0, sizeof result);
        result.Guid = (const uint16_t *)u"";
        result.TimestampDescription = (const uint16_t *)u"";
        result.UpdateType = UPDATE_TYPE_DOCUMENT;
        result.Status = DOC_SYNC_STATUS_FAIL;
        result.Para = (const uint16_t *)u"";
        doc_sync_result(result);
    } else if (reply_event == DOC_REPLY_EVENT_REFRESH) {
        send_empty_list(refresh_doc);
    }
}

uint8_t SetDocCardStatus(int add)
{
    doc_card_status = add != 0;
    trace("SetDocCardStatus(%d)", doc_card_status);
    return 1;
}

void SendClipboardReply(int reply_event, const uint16_t *para)
{
    char *p = utf16_to_utf8(para);
    trace("SendClipboardReply(%d, %s)", reply_event, p);
    free(p);
}

uint8_t SendClipboardClear(void)
{
    trace("SendClipboardClear()");
    return 1;
}

uint8_t SetClipboardCardStatus(int add)
{
    clipboard_card_status = add != 0;
    trace("SetClipboardCardStatus(%d)", clipboard_card_status);
    return 1;
}

/* ---- message tips (029) and quick tools (013) ----
   No pop-up is ever sent from here (the native side holds none), so the registered tip callbacks are only
   kept. Replies, UI status and mode/audio posts are traced. String settings read back what
   SetCurUserRegistInt stored, as decimal UTF-16 text. No phone is linked, so no authorization is needed;
   there is no system snipping tool. ShowDocAuthorizeTip's strings come as UTF-8 (CharSet.Auto on Mono). */

static any_cb popup_message, tips_close_update, ui_sync_message, new_func, update_msg_ui_num, update_button_info,
    phone_authorize;
static int doc_authorize_tip_shown;

int RegisterPopupMessageCallback(any_cb cb) { popup_message = cb; return 1; }
int RegisterTipsCloseUpdateCallback(any_cb cb) { tips_close_update = cb; return 1; }
int RegisterUISyncMessageCallback(any_cb cb) { ui_sync_message = cb; return 1; }
int RegisterNewFuncCallback(any_cb cb) { new_func = cb; return 1; }
int RegisterUpdateMsgUiNumCallback(any_cb cb) { update_msg_ui_num = cb; return 1; }
int RegisterUpdateButtonInfoCallback(any_cb cb) { update_button_info = cb; return 1; }
int RegisterPhoneAuthorizeResultCallback(any_cb cb) { phone_authorize = cb; return 1; }

void SendUIStatusChange(uint8_t status) { trace("SendUIStatusChange(%d)", status); }

void SendMessageReply(const uint16_t *guid, int reply_event, const uint16_t *para)
{
    char *g = utf16_to_utf8(guid), *p = utf16_to_utf8(para);
    trace("SendMessageReply(%s, %d, %s)", g, reply_event, p);
    free(g);
    free(p);
}

void SendNewFuncReply(int reply_event, const uint16_t *key)
{
    char *k = utf16_to_utf8(key);
    trace("SendNewFuncReply(%d, %s)", reply_event, k);
    free(k);
}

uint8_t GetCurUserRegistValue(const uint16_t *path, const uint16_t *item, uint8_t *value, int length)
{
    char *key = setting_key(path, item);
    int i = find_setting(key);
    trace("GetCurUserRegistValue(%s)", key);
    free(key);
    if (i < 0 || length < 2) return 0;
    char text[16];
    snprintf(text, sizeof text, "%d", setting_values[i]);
    uint16_t *w = utf8_to_utf16(text);
    size_t n = 0, max = (size_t)length / 2 - 1;
    while (w[n]) n++;
    if (n > max) n = max;
    memset(value, 0, (size_t)length);
    memcpy(value, w, n * 2);
    free(w);
    return 1;
}

uint8_t PostModeIPCMessage(int value) { trace("PostModeIPCMessage(%d)", value); return 1; }

uint8_t PostAudioIPCMessage(int value) { trace("PostAudioIPCMessage(%d)", value); return 1; }

uint8_t ShowDocAuthorizeTip(const char *content, const char *iconTitle, const char *titleTxt)
{
    doc_authorize_tip_shown = 1;
    trace("ShowDocAuthorizeTip(%s, %s, %s)", content ? content : "", iconTitle ? iconTitle : "", titleTxt ? titleTxt : "");
    return 1;
}

void CloseDocAuthorizeTips(void)
{
    doc_authorize_tip_shown = 0;
    trace("CloseDocAuthorizeTips()");
}

uint8_t GetDocCardAndClipboardCardStatus(void) { return doc_card_status || clipboard_card_status; }

uint8_t GetNeedAuthorize(void) { return 0; }

uint8_t IsSupportMicrosoftSnipper(void) { return 0; }

void OpenSnipper(int snipper_type) { trace("OpenSnipper(%d)", snipper_type); }
