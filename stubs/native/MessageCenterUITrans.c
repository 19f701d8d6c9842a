/* Stand-in for MessageCenterUITrans.dll, the UI side of the message centre: its logger, the per-user
   settings, usage reports, and what the message centre holds for the recent-documents and recent-clipboard
   cards and the message tips. That store is the data folder $MSGCENTER_DATA_DIR, else msgcenter/ beside
   this library: the files documents, clipboard and popups, each a list of records (key=value lines named
   after the fields of the callers' IPC structs, a key given more than once fills a list, records parted by
   a blank line, '#' starts a comment). A refresh request is answered from it through the callbacks the
   parts registered; a document sync succeeds when the folder holds a documents file (the phone's
   documents) and fails without one. Replies are traced; the data folder is never changed. Settings are
   kept in memory; a setting never set here is read from the user's registry (Mono's store), else absent. Card status is kept and logged. The privacy
   statement link is $MSGCENTER_PRIVACY_URL (empty when unset). Every call is appended to the file named
   by STANDIN_TRACE when that is set. Strings are UTF-16 where the callers marshal LPWStr, ANSI where they
   use LPStr. */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <limits.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "utf16.h"
#include "trace.h"

#define MODULE_MESSAGE 0
#define MODULE_DOC 1
#define MODULE_CLIPBOARD 2
#define DOC_REPLY_EVENT_DOC_SYNC 6
#define DOC_REPLY_EVENT_REFRESH 9
#define CLIPBOARD_REPLY_EVENT_REFRESH 3
#define DOC_SYNC_STATUS_SUCCESS 1
#define DOC_SYNC_STATUS_FAIL 2
#define UPDATE_TYPE_CLIPBOARD 4
#define UPDATE_TYPE_DOCUMENT 5
#define MAX_SETTINGS 64
#define MAX_RECORDS 1024
#define MAX_FIELDS 64
#define MAX_ALLOCS (MAX_RECORDS * (3 * MAX_FIELDS + 32))

typedef uint16_t u16;

/* The callers' IPC structs are declared with Pack = 1 and passed by value. */
typedef struct __attribute__((packed)) { void *Items[1024]; int32_t ItemsLength; } ListMessage_IPC;
typedef struct __attribute__((packed)) {
    int32_t ID; const u16 *Guid; int64_t Timestamp; const u16 *TimestampDescription;
    int32_t UpdateType; int32_t Status; const u16 *Para;
} DocSyncResult_IPC;

/* The fields every tip (document, clipboard item, pop-up) starts with. */
typedef struct __attribute__((packed)) {
    int32_t ID; const u16 *Guid; int64_t Timestamp; const u16 *TimestampDescription; int32_t Mode;
    uint64_t MonopolyTimeout; int32_t Level; int32_t Type; const u16 *GuidDes; int32_t ShowMode; uint8_t AutoClose;
    uint8_t HideClose; uint64_t CloseDelay; const u16 *CloseOption[10]; int32_t CloseOptionLength;
    const u16 *TitleIcon; const u16 *TitleTxt; uint8_t TitleShowhtml; uint8_t AutoCloseToNotificationCenter;
    int32_t PopupId; const char *LastButtonName; const char *HisButtonName;
} Tips_IPC;
typedef struct __attribute__((packed)) {
    Tips_IPC Tips; uint8_t Progress; int32_t Index; int64_t DocTimestamp; const u16 *ImagePath; const u16 *FilePath;
    const u16 *Origin; const u16 *OriginIcon;
} DocMessageIPC;
typedef struct __attribute__((packed)) { Tips_IPC Tips; int32_t ItemType; const u16 *Date; const u16 *Body; } ClipboardMessage_IPC;
typedef struct __attribute__((packed)) {
    int32_t ID; const u16 *Guid; int64_t Timestamp; const u16 *TimestampDescription; int32_t UpdateType;
    uint8_t IsAdd; int32_t ItemType; const u16 *Date; const u16 *Body;
} ClipboardUpdate_IPC;
typedef struct __attribute__((packed)) { const u16 *Title; const u16 *Description; uint8_t Selected; } ITEM_DATA_TXT;
typedef struct __attribute__((packed)) {
    Tips_IPC Tips; const u16 *ContentTitle; const u16 *Content; const u16 *TotalText; const u16 *FirstBtnText;
    const u16 *SecondBtnText; const u16 *ThirdBtnText; const u16 *ProgressDescription; int32_t ProgressValue;
    const u16 *ImagePath; const u16 *ImageText; const u16 *HyperlinkContent; const u16 *CheckboxText; uint8_t IsChecked;
    const u16 *DropListOption[10]; int32_t DropListOptionLength; const u16 *SecondDropListOption[10];
    int32_t SecondDropListOptionLength; const u16 *ThirdDropListOption[10]; int32_t ThirdDropListOptionLength;
    void *ItemsTxt[1024]; int32_t ItemsTxtLength; uint8_t IsCheckboxListEnabled; int32_t FoldStatus;
} PopupStyle1Message;

typedef void (*list_cb)(ListMessage_IPC);
typedef void (*sync_result_cb)(DocSyncResult_IPC);
typedef void (*popup_cb)(PopupStyle1Message);
typedef void (*any_cb)(void);

static list_cb refresh_doc, refresh_clipboard, update_clipboard;
static sync_result_cb doc_sync_result;
static popup_cb popup_message;
static any_cb update_doc, ui_sync_doc, ui_sync_status_doc, phone_status, phone_status_doc, doc_sync_complete,
    phone_authorize_doc, auto_record_docs, progress_message, ui_sync_clipboard, wnd_clipboard;
static int doc_card_status, clipboard_card_status;
static char *setting_keys[MAX_SETTINGS];
static int setting_values[MAX_SETTINGS], nsettings;

STANDIN_TRACE_FUNCTION("MessageCenterUITrans")

/* ---- the message centre's store: the data folder ---- */

typedef struct { int n; char *key[MAX_FIELDS], *val[MAX_FIELDS]; } record;

/* What a request allocates lives until its callbacks have returned (they copy it). Per thread, and freed
   only down to where the request began, since a callback may call in again. */
static __thread void **allocs;
static __thread int nallocs;

/* $MSGCENTER_DATA_DIR, else msgcenter/ beside this library. */
static void data_path(const char *name, char *path, size_t len)
{
    const char *env = getenv("MSGCENTER_DATA_DIR");
    char dir[PATH_MAX] = ".", *slash;
    Dl_info info;
    if (env && *env) {
        snprintf(path, len, "%s/%s", env, name);
        return;
    }
    if (dladdr((void *)data_path, &info) && info.dli_fname && realpath(info.dli_fname, dir) && (slash = strrchr(dir, '/')))
        *slash = 0;
    snprintf(path, len, "%s/msgcenter/%s", dir, name);
}

/* Reads the records of one data file; -1 when there is no such file. */
static int read_records(const char *name, record *recs)
{
    char path[PATH_MAX + 64], line[4096];
    int n = 0, open_record = 0;
    FILE *f;
    if (!allocs) allocs = calloc(MAX_ALLOCS, sizeof *allocs);
    data_path(name, path, sizeof path);
    if (!(f = fopen(path, "r"))) return -1;
    while (fgets(line, sizeof line, f)) {
        char *eq, *end = line + strlen(line);
        while (end > line && (end[-1] == '\n' || end[-1] == '\r')) *--end = 0;
        if (!*line) { n += open_record; open_record = 0; continue; }
        if (*line == '#' || !(eq = strchr(line, '=')) || n == MAX_RECORDS || recs[n].n == MAX_FIELDS) continue;
        *eq = 0;
        recs[n].key[recs[n].n] = strdup(line);
        recs[n].val[recs[n].n++] = strdup(eq + 1);
        open_record = 1;
    }
    fclose(f);
    return n + open_record;
}

static void free_records(record *recs, int n, int mark)
{
    for (int i = 0; i < n; i++)
        for (int j = 0; j < recs[i].n; j++) { free(recs[i].key[j]); free(recs[i].val[j]); }
    free(recs);
    while (nallocs > mark) free(allocs[--nallocs]);
}

static const char *field(const record *r, const char *key)
{
    for (int i = 0; i < r->n; i++)
        if (strcmp(r->key[i], key) == 0) return r->val[i];
    return "";
}

static long long num(const record *r, const char *key) { return atoll(field(r, key)); }

/* UTF-16 copies live until the records are freed, after the callback has read them. */
static const u16 *wide(const char *s)
{
    u16 *w = utf8_to_utf16(s);
    allocs[nallocs++] = w;
    return w;
}

/* Every value of a key given more than once, as UTF-16 strings into a (packed, so unaligned) pointer array. */
static int32_t wide_list(const record *r, const char *key, void *out, int max)
{
    int n = 0;
    for (int i = 0; i < r->n && n < max; i++) {
        if (strcmp(r->key[i], key) != 0) continue;
        const u16 *w = wide(r->val[i]);
        memcpy((char *)out + n++ * sizeof w, &w, sizeof w);
    }
    return n;
}

static void fill_tips(Tips_IPC *t, const record *r)
{
    t->ID = (int32_t)num(r, "ID");
    t->Guid = wide(field(r, "Guid"));
    t->Timestamp = num(r, "Timestamp");
    t->TimestampDescription = wide(field(r, "TimestampDescription"));
    t->Mode = (int32_t)num(r, "Mode");
    t->MonopolyTimeout = (uint64_t)num(r, "MonopolyTimeout");
    t->Level = (int32_t)num(r, "Level");
    t->Type = (int32_t)num(r, "Type");
    t->GuidDes = wide(field(r, "GuidDes"));
    t->ShowMode = (int32_t)num(r, "ShowMode");
    t->AutoClose = num(r, "AutoClose") != 0;
    t->HideClose = num(r, "HideClose") != 0;
    t->CloseDelay = (uint64_t)num(r, "CloseDelay");
    t->CloseOptionLength = wide_list(r, "CloseOption", t->CloseOption, 10);
    t->TitleIcon = wide(field(r, "TitleIcon"));
    t->TitleTxt = wide(field(r, "TitleTxt"));
    t->TitleShowhtml = num(r, "TitleShowhtml") != 0;
    t->AutoCloseToNotificationCenter = num(r, "AutoCloseToNotificationCenter") != 0;
    t->PopupId = (int32_t)num(r, "PopupId");
    t->LastButtonName = field(r, "LastButtonName");
    t->HisButtonName = field(r, "HisButtonName");
}

/* The documents file as a full list; 0 when there is none. */
static int send_documents(void)
{
    record *recs = calloc(MAX_RECORDS, sizeof *recs);
    int mark = nallocs, n = read_records("documents", recs);
    ListMessage_IPC list;
    memset(&list, 0, sizeof list);
    for (int i = 0; i < n; i++) {
        DocMessageIPC *d = calloc(1, sizeof *d);
        allocs[nallocs++] = d;
        fill_tips(&d->Tips, &recs[i]);
        d->Progress = (uint8_t)num(&recs[i], "Progress");
        d->Index = (int32_t)num(&recs[i], "Index");
        d->DocTimestamp = num(&recs[i], "DocTimestamp");
        d->ImagePath = wide(field(&recs[i], "ImagePath"));
        d->FilePath = wide(field(&recs[i], "FilePath"));
        d->Origin = wide(field(&recs[i], "Origin"));
        d->OriginIcon = wide(field(&recs[i], "OriginIcon"));
        list.Items[list.ItemsLength++] = d;
    }
    trace("RefreshDoc(%d documents)", list.ItemsLength);
    if (refresh_doc) refresh_doc(list);
    free_records(recs, n < 0 ? 0 : n, mark);
    return n >= 0;
}

/* The message centre has received none of the phone's clipboard items until a card first asks: that
   request is answered with an empty list, and the items follow as one update of adds, as the phone link
   sends them. From then on it holds them, and each request is answered with the full list. */
static int clipboard_received;

static void send_clipboard(void)
{
    record *recs = calloc(MAX_RECORDS, sizeof *recs);
    int mark = nallocs, n = read_records("clipboard", recs);
    ListMessage_IPC list, update;
    memset(&list, 0, sizeof list);
    memset(&update, 0, sizeof update);
    for (int i = 0; i < n; i++) {
        ClipboardMessage_IPC *m = calloc(1, sizeof *m);
        ClipboardUpdate_IPC *u = calloc(1, sizeof *u);
        allocs[nallocs++] = m;
        allocs[nallocs++] = u;
        fill_tips(&m->Tips, &recs[i]);
        m->ItemType = (int32_t)num(&recs[i], "ItemType");
        m->Date = wide(field(&recs[i], "Date"));
        m->Body = wide(field(&recs[i], "Body"));
        u->ID = m->Tips.ID;
        u->Guid = m->Tips.Guid;
        u->Timestamp = m->Tips.Timestamp;
        u->TimestampDescription = m->Tips.TimestampDescription;
        u->UpdateType = UPDATE_TYPE_CLIPBOARD;
        u->IsAdd = 1;
        u->ItemType = m->ItemType;
        u->Date = m->Date;
        u->Body = m->Body;
        if (clipboard_received) list.Items[list.ItemsLength++] = m;
        else update.Items[update.ItemsLength++] = u;
    }
    trace("RefreshClipboard(%d items, %d added)", list.ItemsLength, update.ItemsLength);
    if (refresh_clipboard) refresh_clipboard(list);
    if (update.ItemsLength && update_clipboard) {
        update_clipboard(update);
        clipboard_received = 1;
    }
    free_records(recs, n < 0 ? 0 : n, mark);
}

/* Each pop-up of the popups file through the pop-up callback (029); a list item is "title|description|selected". */
static void send_popups(void)
{
    record *recs = calloc(MAX_RECORDS, sizeof *recs);
    int mark = nallocs, n = read_records("popups", recs);
    for (int i = 0; i < n; i++) {
        const record *r = &recs[i];
        PopupStyle1Message *p = calloc(1, sizeof *p);
        allocs[nallocs++] = p;
        fill_tips(&p->Tips, r);
        p->ContentTitle = wide(field(r, "ContentTitle"));
        p->Content = wide(field(r, "Content"));
        p->TotalText = wide(field(r, "TotalText"));
        p->FirstBtnText = wide(field(r, "FirstBtnText"));
        p->SecondBtnText = wide(field(r, "SecondBtnText"));
        p->ThirdBtnText = wide(field(r, "ThirdBtnText"));
        p->ProgressDescription = wide(field(r, "ProgressDescription"));
        p->ProgressValue = (int32_t)num(r, "ProgressValue");
        p->ImagePath = wide(field(r, "ImagePath"));
        p->ImageText = wide(field(r, "ImageText"));
        p->HyperlinkContent = wide(field(r, "HyperlinkContent"));
        p->CheckboxText = wide(field(r, "CheckboxText"));
        p->IsChecked = num(r, "IsChecked") != 0;
        p->DropListOptionLength = wide_list(r, "DropListOption", p->DropListOption, 10);
        p->SecondDropListOptionLength = wide_list(r, "SecondDropListOption", p->SecondDropListOption, 10);
        p->ThirdDropListOptionLength = wide_list(r, "ThirdDropListOption", p->ThirdDropListOption, 10);
        for (int j = 0; j < r->n; j++) {
            if (strcmp(r->key[j], "ItemsTxt") != 0) continue;
            char *item = strdup(r->val[j]), *description = strchr(item, '|'), *selected = NULL;
            ITEM_DATA_TXT *t = calloc(1, sizeof *t);
            allocs[nallocs++] = t;
            allocs[nallocs++] = item;
            if (description) { *description++ = 0; if ((selected = strchr(description, '|'))) *selected++ = 0; }
            t->Title = wide(item);
            t->Description = wide(description ? description : "");
            t->Selected = selected && atoi(selected) != 0;
            p->ItemsTxt[p->ItemsTxtLength++] = t;
        }
        p->IsCheckboxListEnabled = num(r, "IsCheckboxListEnabled") != 0;
        p->FoldStatus = (int32_t)num(r, "FoldStatus");
        if (popup_message) popup_message(*p);
    }
    trace("PopupMessage(%d pop-ups)", n < 0 ? 0 : n);
    free_records(recs, n < 0 ? 0 : n, mark);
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

/* A phone linked to this PC: $MSGCENTER_SUPPORT_PHONE=1 (default: none). */
uint8_t IsSupportPhone(void)
{
    const char *v = getenv("MSGCENTER_SUPPORT_PHONE");
    return v != NULL && strcmp(v, "1") == 0;
}

uint8_t GetPrivacyStatementLink(uint8_t *url, int urlLen)
{
    const char *link = getenv("MSGCENTER_PRIVACY_URL");
    utf8_to_utf16_buffer(url, urlLen, link ? link : "");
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
int RegisterUpdateClipboardCallback(list_cb cb) { update_clipboard = cb; return 1; }
int RegisterUISyncClipboardCallback(any_cb cb) { ui_sync_clipboard = cb; return 1; }
int RegisterWndRecentClipboard(any_cb cb) { wnd_clipboard = cb; return 1; }

/* ---- requests from the cards ---- */

void SendRefreshMessageRequire(uint32_t moduleId)
{
    trace("SendRefreshMessageRequire(%u)", moduleId);
    if (moduleId == MODULE_MESSAGE) send_popups();
    else if (moduleId == MODULE_DOC) send_documents();
    else if (moduleId == MODULE_CLIPBOARD) send_clipboard();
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
    if (reply_event == DOC_REPLY_EVENT_DOC_SYNC) {
        /* A sync brings the phone's documents (the data folder's documents file); without one it fails. */
        int synced = send_documents();
        DocSyncResult_IPC result;
        memset(&result, 0, sizeof result);
        result.Guid = (const uint16_t *)u"";
        result.TimestampDescription = (const uint16_t *)u"";
        result.UpdateType = UPDATE_TYPE_DOCUMENT;
        result.Status = synced ? DOC_SYNC_STATUS_SUCCESS : DOC_SYNC_STATUS_FAIL;
        result.Para = (const uint16_t *)u"";
        if (doc_sync_result) doc_sync_result(result);
        if (synced && doc_sync_complete) doc_sync_complete();
    } else if (reply_event == DOC_REPLY_EVENT_REFRESH) {
        send_documents();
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
    if (reply_event == CLIPBOARD_REPLY_EVENT_REFRESH) send_clipboard();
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
   A refresh request for module 0 sends the data folder's pop-ups (send_popups above); the other tip
   callbacks are only kept. Replies, UI status and mode/audio posts are traced. String settings read back what
   SetCurUserRegistInt stored, as decimal UTF-16 text. No phone asks for authorization (GetNeedAuthorize 0);
   there is no system snipping tool. ShowDocAuthorizeTip's strings come as UTF-8 (CharSet.Auto on Mono). */

static any_cb tips_close_update, ui_sync_message, new_func, update_msg_ui_num, update_button_info,
    phone_authorize;
static int doc_authorize_tip_shown;

int RegisterPopupMessageCallback(popup_cb cb) { popup_message = cb; return 1; }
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

/* A value never set here is read from the user's registry: for HKCU, the store Mono's Microsoft.Win32.Registry
   keeps, $HOME/.mono/registry/CurrentUser/<key path, lower case>/values.xml, as <value name="item" type="…">text</value>. */
static int read_user_registry(const uint16_t *path, const uint16_t *item, char *text, size_t len)
{
    char *p = utf16_to_utf8(path), *name = utf16_to_utf8(item), file[1200], pattern[300], *data = NULL, *at;
    const char *home = getenv("HOME");
    size_t size = 0;
    int n = snprintf(file, sizeof file, "%s/.mono/registry/CurrentUser", home ? home : "."), found = 0;
    FILE *f;
    for (char *c = p; *c && n < (int)sizeof file - 12; c++) file[n++] = *c == '\\' ? '/' : tolower((unsigned char)*c);
    snprintf(file + n, sizeof file - n, "/values.xml");
    snprintf(pattern, sizeof pattern, "name=\"%s\"", name);
    if ((f = fopen(file, "r"))) {
        if (getdelim(&data, &size, 0, f) > 0 && (at = strstr(data, pattern)) && (at = strchr(at, '>'))) {
            size_t k = 0;
            for (at++; *at && *at != '<' && k + 1 < len; k++)
                if (*at == '&') {
                    text[k] = !strncmp(at, "&lt;", 4) ? '<' : !strncmp(at, "&gt;", 4) ? '>' : !strncmp(at, "&quot;", 6) ? '"' : '&';
                    at = strchr(at, ';') + 1;
                } else {
                    text[k] = *at++;
                }
            text[k] = 0;
            found = 1;
        }
        free(data);
        fclose(f);
    }
    free(p);
    free(name);
    return found;
}

uint8_t GetCurUserRegistValue(const uint16_t *path, const uint16_t *item, uint8_t *value, int length)
{
    char *key = setting_key(path, item);
    int i = find_setting(key);
    char text[256];
    trace("GetCurUserRegistValue(%s)", key);
    free(key);
    if (length < 2) return 0;
    if (i >= 0) snprintf(text, sizeof text, "%d", setting_values[i]);
    else if (!read_user_registry(path, item, text, sizeof text)) return 0;
    utf8_to_utf16_buffer(value, length, text);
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
