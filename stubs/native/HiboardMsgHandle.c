/* Stand-in for HiboardMsgHandle.dll, the client of the launcher's Hiboard service and, through it,
   of the cloud. It keeps the account, site and switches in memory, starting from the key=value file
   device.conf, and answers every cloud query with the JSON file named after the query from
   responses/: <query>.<intentCategoryId or abilityId of the request>.json when there is one, else
   <query>.json (no file: the transfer fails as a refused connection). Both live in the data folder
   $HIBOARD_DATA_DIR, else hiboard/ beside this library, else the checkout's stubs/hiboard above it.
   Reports go to $HIBOARD_REPORT_LOG when set.
   Strings are UTF-16 where the callers marshal CharSet.Unicode, UTF-8 elsewhere. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef uint16_t u16;

#define CURLE_OK 0
#define CURLE_COULDNT_CONNECT 7
#define MAX_KEYS 128

static char data_dir[PATH_MAX + 32];
static char *keys[MAX_KEYS], *vals[MAX_KEYS];
static int nkeys, loaded;
static unsigned long request_counter;

/* ---- text ---- */

static char *u16_to_utf8(const u16 *s)
{
    size_t n = 0, i, o = 0;
    char *out;
    if (!s)
        return strdup("");
    while (s[n])
        n++;
    out = malloc(n * 3 + 1);
    for (i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c <= 0xDBFF && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] <= 0xDFFF) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00);
            i++;
        }
        if (c < 0x80) {
            out[o++] = (char)c;
        } else if (c < 0x800) {
            out[o++] = (char)(0xC0 | (c >> 6));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[o++] = (char)(0xE0 | (c >> 12));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            out = realloc(out, n * 3 + 2 + o);
            out[o++] = (char)(0xF0 | (c >> 18));
            out[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[o] = 0;
    return out;
}

/* Copies UTF-8 text into a UTF-16 buffer of len units, cut to fit and always terminated. */
static int put_u16(u16 *buf, int len, const char *s)
{
    const unsigned char *p = (const unsigned char *)(s ? s : "");
    int o = 0;
    if (!buf || len <= 0)
        return 0;
    while (*p && o < len - 1) {
        uint32_t c = *p++;
        if (c >= 0xF0 && p[0] && p[1] && p[2]) {
            c = ((c & 0x07) << 18) | ((p[0] & 0x3F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F);
            p += 3;
        } else if (c >= 0xE0 && p[0] && p[1]) {
            c = ((c & 0x0F) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F);
            p += 2;
        } else if (c >= 0xC0 && p[0]) {
            c = ((c & 0x1F) << 6) | (p[0] & 0x3F);
            p += 1;
        }
        if (c >= 0x10000) {
            if (o + 2 > len - 1)
                break;
            c -= 0x10000;
            buf[o++] = (u16)(0xD800 + (c >> 10));
            buf[o++] = (u16)(0xDC00 + (c & 0x3FF));
        } else {
            buf[o++] = (u16)c;
        }
    }
    buf[o] = 0;
    return 1;
}

static int put_utf8(char *buf, int len, const char *s)
{
    if (!buf || len <= 0)
        return 0;
    snprintf(buf, (size_t)len, "%s", s ? s : "");
    return 1;
}

/* ---- data folder and state ---- */

static int has_conf(const char *dir)
{
    char path[PATH_MAX + 64];
    FILE *f;
    snprintf(path, sizeof path, "%s/device.conf", dir);
    f = fopen(path, "r");
    if (f)
        fclose(f);
    return f != NULL;
}

/* $HIBOARD_DATA_DIR; else hiboard/ beside this library; else the checkout's stubs/hiboard above it. */
static void find_data_dir(void)
{
    const char *env = getenv("HIBOARD_DATA_DIR");
    char dir[PATH_MAX], *slash;
    Dl_info info;
    if (env && *env) {
        snprintf(data_dir, sizeof data_dir, "%s", env);
        return;
    }
    snprintf(data_dir, sizeof data_dir, "hiboard");
    if (!dladdr((void *)find_data_dir, &info) || !info.dli_fname || !realpath(info.dli_fname, dir))
        return;
    while ((slash = strrchr(dir, '/')) != NULL) {
        *slash = 0;
        snprintf(data_dir, sizeof data_dir, "%s/hiboard", dir);
        if (has_conf(data_dir))
            return;
        snprintf(data_dir, sizeof data_dir, "%s/stubs/hiboard", dir);
        if (has_conf(data_dir))
            return;
    }
    snprintf(data_dir, sizeof data_dir, "hiboard");
}

static void set_value(const char *key, const char *value)
{
    int i;
    for (i = 0; i < nkeys; i++) {
        if (strcmp(keys[i], key) == 0) {
            free(vals[i]);
            vals[i] = strdup(value ? value : "");
            return;
        }
    }
    if (nkeys < MAX_KEYS) {
        keys[nkeys] = strdup(key);
        vals[nkeys] = strdup(value ? value : "");
        nkeys++;
    }
}

static void load_state(void)
{
    char path[PATH_MAX + 64], line[4096];
    FILE *f;
    if (loaded)
        return;
    loaded = 1;
    find_data_dir();
    snprintf(path, sizeof path, "%s/device.conf", data_dir);
    f = fopen(path, "r");
    if (!f) {
        fprintf(stderr, "HiboardMsgHandle: no %s, the service has no account data\n", path);
        return;
    }
    while (fgets(line, sizeof line, f)) {
        char *eq, *end;
        if (line[0] == '#' || !(eq = strchr(line, '=')))
            continue;
        *eq = 0;
        end = eq + 1 + strlen(eq + 1);
        while (end > eq + 1 && (end[-1] == '\n' || end[-1] == '\r'))
            *--end = 0;
        set_value(line, eq + 1);
    }
    fclose(f);
}

static const char *get_value(const char *key)
{
    int i;
    load_state();
    for (i = 0; i < nkeys; i++)
        if (strcmp(keys[i], key) == 0)
            return vals[i];
    return "";
}

static int get_int(const char *key)
{
    return atoi(get_value(key));
}

static void set_int(const char *key, int value)
{
    char text[32];
    load_state();
    snprintf(text, sizeof text, "%d", value);
    set_value(key, text);
}

/* Reads responses/<name>.json whole; NULL when there is none. */
static char *read_response(const char *name)
{
    char path[PATH_MAX + 512];
    FILE *f;
    long size;
    char *text;
    load_state();
    snprintf(path, sizeof path, "%s/responses/%s.json", data_dir, name);
    f = fopen(path, "rb");
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    size = ftell(f);
    fseek(f, 0, SEEK_SET);
    text = malloc((size_t)size + 1);
    if (fread(text, 1, (size_t)size, f) != (size_t)size)
        size = 0;
    text[size] = 0;
    fclose(f);
    return text;
}

/* "/hiboard/channel/news/queryCardListv3.do?nsp_svc=..." names "channel_news_queryCardListv3". */
static void query_name(const char *path, char *name, size_t len)
{
    const char *p = path, *end;
    size_t o = 0;
    if (strncmp(p, "/hiboard/", 9) == 0)
        p += 9;
    while (*p == '/')
        p++;
    end = p + strcspn(p, "?");
    if (end - p > 3 && strncmp(end - 3, ".do", 3) == 0)
        end -= 3;
    for (; p < end && o + 1 < len; p++) {
        char c = *p;
        name[o++] = (c == '/') ? '_' : ((c == '.' || c == '\\') ? '-' : c);
    }
    while (o > 0 && name[o - 1] == '_')
        o--;
    name[o] = 0;
}

static void trace_report(const char *kind, const char *event_id, const char *content)
{
    const char *log = getenv("HIBOARD_REPORT_LOG");
    FILE *f;
    if (!log || !*log)
        return;
    f = fopen(log, "a");
    if (!f)
        return;
    fprintf(f, "%ld\t%s\t%s\t%s\n", (long)time(NULL), kind, event_id, content);
    fclose(f);
}

/* ---- cloud queries (UTF-16) ---- */

/* The first string value of "key" in a JSON text, or "" (enough for the flat ids the cards send). */
static void json_string(const char *json, const char *key, char *out, size_t len)
{
    char pattern[128];
    const char *p;
    size_t o = 0;
    out[0] = 0;
    snprintf(pattern, sizeof pattern, "\"%s\"", key);
    p = strstr(json, pattern);
    if (!p)
        return;
    p += strlen(pattern);
    while (*p == ' ' || *p == ':')
        p++;
    if (*p++ != '"')
        return;
    while (*p && *p != '"' && o + 1 < len) {
        char c = *p++;
        out[o++] = (c == '/' || c == '\\') ? '-' : c;
    }
    out[o] = 0;
}

int QureInfoFromHiboard(const u16 *path, const u16 *json, u16 *result, int len, u16 *request_id, int id_len, const u16 *extra)
{
    char *p = u16_to_utf8(path), *request = u16_to_utf8(json), *body = NULL, name[512], specific[1024], which[256], id[64];
    (void)extra;
    query_name(p, name, sizeof name);
    free(p);
    snprintf(id, sizeof id, "hiboard-%ld-%lu", (long)time(NULL), ++request_counter);
    put_u16(request_id, id_len, id);
    json_string(request, "intentCategoryId", which, sizeof which);
    if (!*which)
        json_string(request, "abilityId", which, sizeof which);
    free(request);
    if (*which) {
        snprintf(specific, sizeof specific, "%s.%s", name, which);
        body = read_response(specific);
    }
    if (!body)
        body = read_response(name);
    if (!body) {
        put_u16(result, len, "");
        return CURLE_COULDNT_CONNECT;
    }
    put_u16(result, len, body);
    free(body);
    return CURLE_OK;
}

int ReportEvent(const u16 *kind, const u16 *event_id, const u16 *content)
{
    char *k = u16_to_utf8(kind), *e = u16_to_utf8(event_id), *c = u16_to_utf8(content);
    trace_report(k, e, c);
    free(k);
    free(e);
    free(c);
    return 1;
}

/* ---- account, site and device (UTF-16) ---- */

int GetCurrentSite(void) { return get_int("site"); }

int GetCurrentUserId(u16 *buf, int len)
{
    const char *id = get_value("userId");
    put_u16(buf, len, id);
    return *id != 0;
}

int UpdateCurrentUserId(const u16 *user_id)
{
    char *id = u16_to_utf8(user_id);
    load_state();
    set_value("userId", id);
    free(id);
    return 1;
}

int GetUserIdAtAndRegion(u16 *id, int id_len, u16 *at, int at_len, u16 *region, int region_len, int refresh)
{
    (void)refresh;
    put_u16(id, id_len, get_value("userId"));
    put_u16(at, at_len, get_value("accessToken"));
    put_u16(region, region_len, get_value("region"));
    return *get_value("userId") != 0;
}

int GetRegion(u16 *buf, int len) { return put_u16(buf, len, get_value("region")); }

int GetDeviceIdAndType(u16 *id, int id_len, u16 *type, int type_len)
{
    put_u16(id, id_len, get_value("deviceId"));
    put_u16(type, type_len, get_value("deviceIdType"));
    return 1;
}

int GetHiboardFixedInfo(u16 *buf, int len)
{
    char json[2048];
    snprintf(json, sizeof json, "{\"sysVer\":\"%s\",\"phoneType\":\"%s\",\"deviceType\":\"%s\",\"appPackage\":\"%s\"}",
             get_value("sysVer"), get_value("phoneType"), get_value("deviceType"), get_value("appPackage"));
    return put_u16(buf, len, json);
}

int GetHiboardVersion(u16 *buf, int len) { return put_u16(buf, len, get_value("hiboardVersion")); }
int ClientModel(u16 *buf, int len) { return put_u16(buf, len, get_value("clientModel")); }
int LoginStatus(void) { return get_int("loginStatus"); }
int SetLoginStatus(int status) { set_int("loginStatus", status); return 1; }

int UpdateLanguage(const u16 *language)
{
    char *l = u16_to_utf8(language);
    load_state();
    set_value("language", l);
    free(l);
    return 1;
}

int QueryRegionAndLang(u16 *region, int region_len, u16 *lang, int lang_len)
{
    put_u16(region, region_len, get_value("region"));
    put_u16(lang, lang_len, get_value("language"));
    return *get_value("region") != 0;
}

int GetAgreementDomain(u16 *buf, int len)
{
    put_u16(buf, len, get_value("agreementDomain"));
    return *get_value("agreementDomain") != 0;
}

int GetAgreementContentDomain(u16 *buf, int len)
{
    put_u16(buf, len, get_value("agreementContentDomain"));
    return *get_value("agreementContentDomain") != 0;
}

int CheckQueryServiceParam(const u16 *key, u16 *buf, int len)
{
    char *k = u16_to_utf8(key), name[512];
    const char *v;
    snprintf(name, sizeof name, "param.%s", k);
    free(k);
    v = get_value(name);
    put_u16(buf, len, v);
    return *v != 0;
}

/* ---- switches of the service and its windows ---- */

int FreezeMsgCenter(int freeze) { set_int("msgCenterFrozen", freeze != 0); return 1; }
int ShowPCManager(void) { set_int("pcManagerShown", get_int("pcManagerShown") + 1); return 1; }
int SetClipboardCardStatus(int open) { set_int("clipboardCard", open != 0); return 1; }
int SetFixedRegionVisible(int visible) { set_int("fixedRegionVisible", visible != 0); return 1; }
int OpenLoginWindow(void) { set_int("loginWindowOpened", get_int("loginWindowOpened") + 1); return 1; }
int UpdateGRSUrl(void) { return *get_value("grsUrl") != 0; }
int IsITBook(void) { return get_int("isITBook") != 0; }
int GetIsWhiteLogoMachineType(void) { return get_int("whiteLogoMachine") != 0; }
int GetIsSupportMinilauncher(void) { return get_int("supportMinilauncher") != 0; }
int GetIsDFSSearchServiceDefaultOff(void) { return get_int("dfsSearchDefaultOff") != 0; }
int GetAgreeClause(void) { return get_int("agreeClause") != 0; }

/* ---- the container's service list and service market (045) ---- */

int Init(int flag, const char *user_id, const char *access_token)
{
    (void)flag;
    load_state();
    if (user_id && *user_id)
        set_value("userId", user_id);
    if (access_token && *access_token)
        set_value("accessToken", access_token);
    set_int("ipcClient", 1);
    return 1;
}

int UnInit(void) { set_int("ipcClient", 0); return 1; }
int UpdateSystemStatus(int status) { set_int("systemStatus", status); return 1; }

/* A response file answers in UTF-16 or UTF-8 as the caller marshals; none: the service is out of reach. */
static int answer_u16(const char *name, u16 *buf, int len)
{
    char *body = read_response(name);
    put_u16(buf, len, body ? body : "");
    free(body);
    return body != NULL;
}

static int answer_utf8(const char *name, char *buf, int len)
{
    char *body = read_response(name);
    put_utf8(buf, len, body ? body : "");
    free(body);
    return body != NULL;
}

/* The list last uploaded is what later queries get; before any upload, responses/QueryUserServicesList.json. */
int UploadUserServicesList(const u16 *data, u16 *buf, int len)
{
    char *d = u16_to_utf8(data);
    load_state();
    set_value("userServicesList", d);
    free(d);
    return answer_u16("UploadUserServicesList", buf, len);
}

int QueryUserServicesList(u16 *buf, int len)
{
    const char *saved = get_value("userServicesList");
    if (*saved)
        return put_u16(buf, len, saved);
    return answer_u16("QueryUserServicesList", buf, len);
}

int ModifySubscription(const u16 *data, u16 *buf, int len)
{
    (void)data;
    return answer_u16("ModifySubscription", buf, len);
}

int DelPersonalData(u16 *buf, int len)
{
    load_state();
    set_value("userServicesList", "");
    return answer_u16("DelPersonalData", buf, len);
}

/* Answered with responses/post_<last path segment of url>.json; 0 is success, -2 no network. */
int PostCurl(const char *url, const char *params, int map_length, const char **keys_in, const char **values_in, char *buf, int len)
{
    char name[512] = "post_", *q;
    const char *seg;
    (void)params;
    (void)map_length;
    (void)keys_in;
    (void)values_in;
    q = strdup(url ? url : "");
    q[strcspn(q, "?#")] = 0;
    while (*q && q[strlen(q) - 1] == '/')
        q[strlen(q) - 1] = 0;
    seg = strrchr(q, '/');
    seg = seg ? seg + 1 : q;
    snprintf(name + 5, sizeof name - 5, "%s", seg);
    free(q);
    return answer_utf8(name, buf, len) ? 0 : -2;
}

int QuerySMTCategories(char *buf, int len) { return answer_utf8("QuerySMTCategories", buf, len); }

int GetSMTOperationalServices(const char *plate_id, const char *category_id, int limit, int start, char *buf, int len)
{
    char name[512];
    (void)plate_id;
    (void)limit;
    (void)start;
    snprintf(name, sizeof name, "GetSMTOperationalServices_%s", category_id ? category_id : "");
    if (answer_utf8(name, buf, len))
        return 1;
    return answer_utf8("GetSMTOperationalServices", buf, len);
}

int QueryAbilitySettingDetail(const char *ability_id, int card_type, char *buf, int len)
{
    char name[512];
    (void)card_type;
    snprintf(name, sizeof name, "QueryAbilitySettingDetail_%s", ability_id ? ability_id : "");
    return answer_utf8(name, buf, len);
}
