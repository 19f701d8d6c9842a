/* Stand-in for OneControlApi.dll, the product's native display-colour service (configuration store,
   colour-field/gamut switching, colour temperature, user colour profiles) over the display: it keeps
   that state in memory for the process, so values set can be read back and modes switched to are the
   ones the display reports. When STANDIN_STATE names a file, the state is kept there, so it outlives
   the process as the display's does. User colour profiles are also recorded where the device library
   keeps them and 009 reads them back: the user hive's registry key (see user_key_dir). Return codes are the callers' ResultT (0 = RET_SUCCESS). Each call
   is appended to the file named by STANDIN_TRACE when that is set. */
#include <ctype.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>
#include "trace.h"

enum { RET_SUCCESS = 0, RET_FALSE = 1, RET_NOT_INIT = 2, RET_REG_KEY_NOT_EXISTS = 4,
       RET_OBJECT_NOT_CREATED = 11, RET_INVLIDE_PARAMS = 12, RET_FEATURE_NOT_SUPPORT = 13 };
enum { FEATURE_MAX = 7, MODE_DEFAULT = 0, MODE_USRDESIGN = 11, MODE_BUTT = -1, HKEY_CURRENT_USER_TYPE = 1 };

typedef struct { double r, g, b; unsigned colorBlue; double protectValue; } ColorTemperature3DInfo;
typedef struct { unsigned temperature, colorBlue; } ColorTemperature2DInfo;
typedef struct { int status; ColorTemperature3DInfo fusionInfo; } FeatureInfo;
typedef struct { double x, y; } ColorTemperatureConfig;
typedef struct { double r, g, b; } RGBInfo;
typedef struct { char id[100]; int mode; double r, g, b; } WhitePointFineTueValue;
typedef struct { int setType, defaultMode, checkDisplayerChange; char iccCheckFilePath[100];
                 char threeLutBinFilePath[100], goldenBinFilePath[100]; } ColorFieldComInfo;
typedef struct { int mode; char iccFilePath[100]; double pcc[9]; double gamma; int gamut;
                 double temper_r, temper_g, temper_b; } ColorFieldModeAttributeInfo;
typedef struct { double SerialNum; int mode; char description[401]; char id[100]; char modeName[100];
                 int gamut, whitePointMode; double whitePointX, whitePointY; char whitePointXStr[100];
                 char whitePointYStr[100]; int gammaMode; double gamma; char gammaStr[100];
                 char iccFilePath[100], threeDLUTFilePath[100], gammaLUTFilePath[100]; } UsrDesignAttributeInfo;

#define MAX_MODES 32
#define MAX_USER 32
#define MAX_TUNE 64

static struct {
    int inited;
    int framework;
    int support[FEATURE_MAX], multi_user[FEATURE_MAX], displayer_check[FEATURE_MAX];
    int first_use_set[FEATURE_MAX], first_use[FEATURE_MAX];
    int eye_status_set, eye_status;
    int psr;
    double eye_r, eye_g, eye_b;
    int eye_handle_type;
    int field_mode_set, field_mode;
    int field_reset_mode, field_set_type;
    ColorTemperature3DInfo applied3d;
    ColorTemperature2DInfo applied2d;
    int field_inited;
    ColorFieldComInfo field_info;
    ColorFieldModeAttributeInfo modes[MAX_MODES];
    int mode_count;
    int display_mode;                 /* the mode the display shows, MODE_BUTT before any switch */
    char display_user_id[100];
    UsrDesignAttributeInfo users[MAX_USER];
    int user_count;
    WhitePointFineTueValue tune[MAX_TUNE], applied_tune;
    int tune_count;
    int config_sync[FEATURE_MAX], config_changes[FEATURE_MAX];
    int extend_mode;
} st = { .eye_r = 1.0, .eye_g = 1.0, .eye_b = 1.0, .display_mode = MODE_BUTT };

__attribute__((constructor)) static void load_state(void)
{
    const char *path = getenv("STANDIN_STATE");
    FILE *f = path ? fopen(path, "rb") : NULL;
    if (!f) return;
    if (fread(&st, sizeof st, 1, f) != 1) st.display_mode = MODE_BUTT;
    st.inited = 0;
    fclose(f);
}

static void save_state(void)
{
    const char *path = getenv("STANDIN_STATE");
    FILE *f = path ? fopen(path, "wb") : NULL;
    if (!f) return;
    fwrite(&st, sizeof st, 1, f);
    fclose(f);
}

static void trace(const char *fmt, ...)
{
    save_state();
    va_list ap;
    va_start(ap, fmt);
    trace_line("OneControlApi", fmt, ap);
    va_end(ap);
}

static int feature_ok(int feature) { return feature >= 0 && feature < FEATURE_MAX; }

int Init(void) { st.inited = 1; trace("Init() = 0"); return RET_SUCCESS; }

int Fini(void)
{
    int ret = st.inited ? RET_SUCCESS : RET_NOT_INIT;
    st.inited = 0;
    trace("Fini() = %d", ret);
    return ret;
}

/* Feature table handed over by FeatureManager. */
int SetFrameWorkType(int type) { st.framework = type; trace("SetFrameWorkType(%d)", type); return RET_SUCCESS; }

static int set_flag(int *table, int feature, int value, const char *name)
{
    if (!feature_ok(feature)) return RET_INVLIDE_PARAMS;
    table[feature] = value;
    trace("%s(%d, %d)", name, feature, value);
    return RET_SUCCESS;
}

int SetFeatureSupport(int feature, int type) { return set_flag(st.support, feature, type, "SetFeatureSupport"); }
int SetMultiUser(int feature, int type) { return set_flag(st.multi_user, feature, type, "SetMultiUser"); }
int SetDisplayerCheck(int feature, int type) { return set_flag(st.displayer_check, feature, type, "SetDisplayerCheck"); }

int SetFirstUseState(int feature, int type)
{
    if (!feature_ok(feature)) return RET_INVLIDE_PARAMS;
    st.first_use_set[feature] = 1;
    return set_flag(st.first_use, feature, type, "SetFirstUseState");
}

/* A feature counts as in its first use (TYPE_YES) until its first-use state is set. */
int IsFirstUse(int feature)
{
    int yes = !feature_ok(feature) ? 0 : st.first_use_set[feature] ? st.first_use[feature] : 1;
    trace("IsFirstUse(%d) = %d", feature, yes);
    return yes;
}

/* Configuration store. */
int GetWhitePointStatus(int defaultValue) { return defaultValue; }

int GetEyeProtectStatus(int defaultValue) { return st.eye_status_set ? st.eye_status : defaultValue; }

int SetEyeProtectStatus(int value)
{
    st.eye_status_set = 1;
    st.eye_status = value;
    trace("SetEyeProtectStatus(%d)", value);
    return RET_SUCCESS;
}

unsigned GetEyeProtectValue(unsigned defaultValue) { return defaultValue; }

/* Blue-light share for the given eye-protection switch: none while it is off. */
int GetColorBlueValue(int value) { return value ? 100 : 0; }

int SetPSRStatusValue(int value) { st.psr = value; trace("SetPSRStatusValue(%d)", value); return RET_SUCCESS; }

int SetEyeProtectRGB(double r, double g, double b)
{
    st.eye_r = r; st.eye_g = g; st.eye_b = b;
    trace("SetEyeProtectRGB(%g, %g, %g)", r, g, b);
    return RET_SUCCESS;
}

int SetEyeProtectHandleType(int handleType)
{
    st.eye_handle_type = handleType;
    trace("SetEyeProtectHandleType(%d)", handleType);
    return RET_SUCCESS;
}

/* Eye-protect slider position (0..1000) to the protect factor 1..0. */
double TransEyeProtectSliderValue(unsigned sliderValue)
{
    return sliderValue >= 1000 ? 0.0 : 1.0 - sliderValue / 1000.0;
}

/* Ball position in the circle of the given radius to RGB gains: towards the lower left it warms (blue
   and green fall), towards the upper right it cools (red and green fall); the centre is neutral. */
double TransColorTemperatureConfigToRGB(ColorTemperatureConfig *config, double radius, RGBInfo *rgb)
{
    double t = radius > 0 ? ((config->x - radius) + (config->y - radius)) / (2 * radius) : 0;
    if (t > 1) t = 1;
    if (t < -1) t = -1;
    rgb->r = t > 0 ? 1 - 0.4 * t : 1;
    rgb->g = 1 - 0.15 * (t > 0 ? t : -t);
    rgb->b = t < 0 ? 1 + 0.4 * t : 1;
    return t;
}

int GetColorTemperatureConfig(ColorTemperatureConfig *config) { (void)config; return RET_REG_KEY_NOT_EXISTS; }

int GetColorFieldCurrentMode(int defaultMode) { return st.field_mode_set ? st.field_mode : defaultMode; }

int SetColorFieldCurrentMode(int mode)
{
    st.field_mode_set = 1;
    st.field_mode = mode;
    trace("SetColorFieldCurrentMode(%d)", mode);
    return RET_SUCCESS;
}

int SetColorFieldResetMode(int mode) { st.field_reset_mode = mode; trace("SetColorFieldResetMode(%d)", mode); return RET_SUCCESS; }
int SetColorFieldSetType(int type) { st.field_set_type = type; trace("SetColorFieldSetType(%d)", type); return RET_SUCCESS; }

int InitConfigSyncObject(int type)
{
    if (!feature_ok(type)) return RET_INVLIDE_PARAMS;
    st.config_sync[type] = 1;
    return RET_SUCCESS;
}

int NotifyConfigChange(int type)
{
    if (!feature_ok(type) || !st.config_sync[type]) return RET_OBJECT_NOT_CREATED;
    st.config_changes[type]++;
    trace("NotifyConfigChange(%d)", type);
    return RET_SUCCESS;
}

/* The user's own hive holds the user-designed colour modes here. */
int GetUserRegHkey(void) { return HKEY_CURRENT_USER_TYPE; }

/* User-designed colour profiles, by id. */
static UsrDesignAttributeInfo *find_user(const char *id)
{
    for (int i = 0; i < st.user_count; i++)
        if (strncmp(st.users[i].id, id, sizeof st.users[i].id) == 0) return &st.users[i];
    return NULL;
}

static int put_user(const UsrDesignAttributeInfo *info, const char *id)
{
    UsrDesignAttributeInfo *slot = find_user(id ? id : info->id);
    if (!slot) {
        if (st.user_count == MAX_USER) return RET_FALSE;
        slot = &st.users[st.user_count++];
    }
    *slot = *info;
    return RET_SUCCESS;
}

static int remove_user(const char *id)
{
    UsrDesignAttributeInfo *slot = find_user(id);
    if (!slot) return RET_REG_KEY_NOT_EXISTS;
    *slot = st.users[--st.user_count];
    if (strncmp(st.display_user_id, id, sizeof st.display_user_id) == 0) st.display_user_id[0] = 0;
    return RET_SUCCESS;
}

/* A profile's registry record: HKCU (GetUserRegHkey) SOFTWARE\Galvorio\LCDEnhancement\ColorField\UserDesign\<id>,
   in the store Mono's Microsoft.Win32.Registry reads: $HOME/.mono/registry/CurrentUser/<key path, lower case>/values.xml. */
static void user_key_dir(const char *id, char *dir, size_t len)
{
    const char *home = getenv("HOME");
    int n = snprintf(dir, len, "%s/.mono/registry/CurrentUser/software/galvorio/lcdenhancement/colorfield/userdesign/", home ? home : ".");
    snprintf(dir + n, len - n, "%s", id);
    for (char *c = dir + n; *c; c++) *c = *c == '\\' ? '/' : tolower((unsigned char)*c);
}

static void xml_value(FILE *f, const char *name, const char *type, const char *text)
{
    fprintf(f, "<value name=\"%s\"\ntype=\"%s\">", name, type);
    for (; *text; text++)
        switch (*text) {
        case '&': fputs("&amp;", f); break;
        case '<': fputs("&lt;", f); break;
        case '>': fputs("&gt;", f); break;
        case '"': fputs("&quot;", f); break;
        default: fputc(*text, f);
        }
    fputs("</value>\n", f);
}

/* A number as the reader parses it (invariant culture: a decimal point, no exponent for these values). */
static const char *number(double v, char *buf, size_t len)
{
    snprintf(buf, len, "%.15g", v);
    for (char *c = buf; *c; c++) if (*c == ',') *c = '.';
    return buf;
}

static int write_user_record(const UsrDesignAttributeInfo *info)
{
    char dir[1024], path[1100], num[64];
    FILE *f;
    user_key_dir(info->id, dir, sizeof dir);
    for (char *c = strchr(dir + 1, '/'); c; c = strchr(c + 1, '/')) { *c = 0; mkdir(dir, 0755); *c = '/'; }
    mkdir(dir, 0755);
    snprintf(path, sizeof path, "%s/values.xml", dir);
    if (!(f = fopen(path, "w"))) return RET_FALSE;
    fputs("<values>\n", f);
    xml_value(f, "Id", "string", info->id);
    xml_value(f, "ModeName", "string", info->modeName);
    xml_value(f, "Description", "string", info->description);
    xml_value(f, "Gammut", "int", number(info->gamut, num, sizeof num));
    xml_value(f, "WhitePointMode", "int", number(info->whitePointMode, num, sizeof num));
    xml_value(f, "WhitePointX", "string", number(info->whitePointX, num, sizeof num));
    xml_value(f, "WhitePointY", "string", number(info->whitePointY, num, sizeof num));
    xml_value(f, "WhitePointXStr", "string", info->whitePointXStr);
    xml_value(f, "WhitePointYStr", "string", info->whitePointYStr);
    xml_value(f, "GammaMode", "int", number(info->gammaMode, num, sizeof num));
    xml_value(f, "Gamma", "string", number(info->gamma, num, sizeof num));
    xml_value(f, "GammaStr", "string", info->gammaStr);
    xml_value(f, "SerialNum", "string", number(info->SerialNum, num, sizeof num));
    xml_value(f, "IccPath", "string", info->iccFilePath);
    xml_value(f, "ThreeDLutPath", "string", info->threeDLUTFilePath);
    xml_value(f, "GammaPath", "string", info->gammaLUTFilePath);
    fputs("</values>\n", f);
    fclose(f);
    return RET_SUCCESS;
}

static int remove_user_record(const char *id)
{
    char dir[1024], path[1100];
    if (!*id) return RET_REG_KEY_NOT_EXISTS;
    user_key_dir(id, dir, sizeof dir);
    snprintf(path, sizeof path, "%s/values.xml", dir);
    unlink(path);
    return rmdir(dir) == 0 ? RET_SUCCESS : RET_REG_KEY_NOT_EXISTS;
}

/* Rewrites only the record's SerialNum value (the record may have been written by Mono itself). */
static int set_user_record_serial(const char *id, double serial)
{
    char dir[1024], path[1100], num[64], *text, *value, *start, *end;
    long len;
    FILE *f;
    user_key_dir(id, dir, sizeof dir);
    snprintf(path, sizeof path, "%s/values.xml", dir);
    if (!(f = fopen(path, "r"))) return RET_REG_KEY_NOT_EXISTS;
    fseek(f, 0, SEEK_END);
    len = ftell(f);
    rewind(f);
    text = calloc(len + 1, 1);
    len = (long)fread(text, 1, len, f);
    fclose(f);
    number(serial, num, sizeof num);
    value = strstr(text, "name=\"SerialNum\"");
    start = value ? strchr(value, '>') : NULL;
    end = start ? strstr(start, "</value>") : NULL;
    if (!(f = fopen(path, "w"))) { free(text); return RET_FALSE; }
    if (end) {
        fwrite(text, 1, start + 1 - text, f);
        fputs(num, f);
        fputs(end, f);
    } else {
        end = strstr(text, "</values>");
        fwrite(text, 1, end ? end - text : len, f);
        xml_value(f, "SerialNum", "string", num);
        fputs("</values>\n", f);
    }
    fclose(f);
    free(text);
    return RET_SUCCESS;
}

int AddUsrDesignInfo(const UsrDesignAttributeInfo *info)
{
    int ret = put_user(info, NULL);
    trace("AddUsrDesignInfo(%s, serial %g) = %d", info->id, info->SerialNum, ret);
    return ret;
}

/* The profile switched to, saved or edited is the one the display shows, recorded by its mode name as the UserDesign key's own CurrentUsrMode value. */
static int make_current_user(const UsrDesignAttributeInfo *user)
{
    char dir[1024], path[1100];
    FILE *f;
    snprintf(st.display_user_id, sizeof st.display_user_id, "%s", user->id);
    st.display_mode = MODE_USRDESIGN;
    user_key_dir("", dir, sizeof dir);
    snprintf(path, sizeof path, "%svalues.xml", dir);
    if (!(f = fopen(path, "w"))) return RET_FALSE;
    fputs("<values>\n", f);
    xml_value(f, "CurrentUsrMode", "string", user->modeName);
    fputs("</values>\n", f);
    fclose(f);
    return RET_SUCCESS;
}

int SaveUserSelfColor(const UsrDesignAttributeInfo *info)
{
    int ret = put_user(info, NULL);
    if (ret == RET_SUCCESS) ret = write_user_record(info);
    if (ret == RET_SUCCESS) ret = make_current_user(info);
    trace("SaveUserSelfColor(%s, %s) = %d", info->id, info->modeName, ret);
    return ret;
}

/* The profile id changes with an edit: the old record goes, the new one is written. */
int EditUserColorField(const UsrDesignAttributeInfo *info, const char *id)
{
    int ret = remove_user_record(id);
    if (ret == RET_SUCCESS) {
        remove_user(id);
        ret = put_user(info, NULL);
        if (ret == RET_SUCCESS) ret = write_user_record(info);
        if (ret == RET_SUCCESS) ret = make_current_user(info);
    }
    trace("EditUserColorField(%s, %s) = %d", info->id, id, ret);
    return ret;
}

int DeleteUserSelfColor(const char *id)
{
    int ret = remove_user(id);
    trace("DeleteUserSelfColor(%s) = %d", id, ret);
    return ret;
}

int DeleteUserDesignReg(const UsrDesignAttributeInfo *info)
{
    int ret = remove_user_record(info->id);
    trace("DeleteUserDesignReg(%s) = %d", info->id, ret);
    return ret;
}

int EditUserSerialNumReg(const UsrDesignAttributeInfo *info)
{
    UsrDesignAttributeInfo *slot = find_user(info->id);
    int ret = set_user_record_serial(info->id, info->SerialNum);
    if (slot) slot->SerialNum = info->SerialNum;
    trace("EditUserSerialNumReg(%s, %g) = %d", info->id, info->SerialNum, ret);
    return ret;
}

int SetUserColorField(const char *id)
{
    UsrDesignAttributeInfo *user = find_user(id);
    int ret;
    if (!st.inited) return RET_NOT_INIT;
    if (!user) { trace("SetUserColorField(%s) = %d", id, RET_INVLIDE_PARAMS); return RET_INVLIDE_PARAMS; }
    ret = make_current_user(user);
    trace("SetUserColorField(%s) = %d", id, ret);
    return ret;
}

/* White-point fine tuning, stored per mode and user-mode id. */
static WhitePointFineTueValue *find_tune(const WhitePointFineTueValue *v)
{
    for (int i = 0; i < st.tune_count; i++)
        if (st.tune[i].mode == v->mode && strncmp(st.tune[i].id, v->id, sizeof v->id) == 0) return &st.tune[i];
    return NULL;
}

int SetWhitePointTueValue(WhitePointFineTueValue *v)
{
    WhitePointFineTueValue *slot = find_tune(v);
    if (!slot) {
        if (st.tune_count == MAX_TUNE) return RET_FALSE;
        slot = &st.tune[st.tune_count++];
    }
    *slot = *v;
    trace("SetWhitePointTueValue(%d, %s, %g, %g, %g)", v->mode, v->id, v->r, v->g, v->b);
    return RET_SUCCESS;
}

int GetWhitePointTueValue(WhitePointFineTueValue *v)
{
    WhitePointFineTueValue *slot = find_tune(v);
    if (!slot) return RET_REG_KEY_NOT_EXISTS;
    *v = *slot;
    return RET_SUCCESS;
}

int WhitePointFineTue(WhitePointFineTueValue *v)
{
    if (!st.inited) return RET_NOT_INIT;
    st.applied_tune = *v;
    trace("WhitePointFineTue(%d, %s, %g, %g, %g)", v->mode, v->id, v->r, v->g, v->b);
    return RET_SUCCESS;
}

/* Colour field (gamut) modes: the table built at init, the switch, and what the display shows. */
int InitColorFieldInfo(const ColorFieldComInfo *info)
{
    if (!st.inited) return RET_NOT_INIT;
    st.field_info = *info;
    st.mode_count = 0;
    st.field_inited = 1;
    trace("InitColorFieldInfo(setType %d, defaultMode %d, check %s)", info->setType, info->defaultMode, info->iccCheckFilePath);
    return RET_SUCCESS;
}

int AddColorFieldModeInfo(const ColorFieldModeAttributeInfo *info)
{
    if (!st.field_inited) return RET_NOT_INIT;
    if (st.mode_count == MAX_MODES) return RET_FALSE;
    st.modes[st.mode_count++] = *info;
    trace("AddColorFieldModeInfo(%d, %s)", info->mode, info->iccFilePath);
    return RET_SUCCESS;
}

int SetColorField(int mode)
{
    int ret = RET_FEATURE_NOT_SUPPORT;
    if (!st.inited || !st.field_inited) ret = RET_NOT_INIT;
    else if (mode == MODE_DEFAULT) ret = RET_SUCCESS;
    else
        for (int i = 0; i < st.mode_count; i++)
            if (st.modes[i].mode == mode) ret = RET_SUCCESS;
    if (ret == RET_SUCCESS) { st.display_mode = mode; st.display_user_id[0] = 0; }
    trace("SetColorField(%d) = %d", mode, ret);
    return ret;
}

int SyncSysColorField(void)
{
    trace("SyncSysColorField() = %d", st.display_mode);
    return st.display_mode;
}

int SyncCurrentModeIccFile(void)
{
    trace("SyncCurrentModeIccFile() = %d", st.field_inited);
    return st.field_inited;
}

/* Colour temperature. */
int Set2DColorTemperature(ColorTemperature2DInfo *info)
{
    if (!st.inited) return RET_NOT_INIT;
    st.applied2d = *info;
    trace("Set2DColorTemperature(%u, %u)", info->temperature, info->colorBlue);
    return RET_SUCCESS;
}

int Set3DColorTemperature(ColorTemperature3DInfo *info)
{
    if (!st.inited) return RET_NOT_INIT;
    st.applied3d = *info;
    trace("Set3DColorTemperature(%g, %g, %g, %u, %g)", info->r, info->g, info->b, info->colorBlue, info->protectValue);
    return RET_SUCCESS;
}

/* Combines the requested temperature with eye protection when the request asks for it (its blue-light share
   is GetColorBlueValue of the switch asked for); the stored status changes only after the switch is applied. */
void Fusion(int feature, FeatureInfo *featureInfo, ColorTemperature3DInfo *fusionInfo)
{
    *fusionInfo = featureInfo->fusionInfo;
    if (featureInfo->fusionInfo.colorBlue != 0) {
        fusionInfo->r *= st.eye_r;
        fusionInfo->g *= st.eye_g;
        fusionInfo->b *= st.eye_b;
    }
    trace("Fusion(%d) = (%g, %g, %g)", feature, fusionInfo->r, fusionInfo->g, fusionInfo->b);
}

/* The panel vendor is not known here: an empty name. */
void GetVendor(char *vendorBuf, int vendorBufLength)
{
    if (vendorBuf && vendorBufLength > 0) vendorBuf[0] = 0;
}

int SetMonitorExtendMode(void)
{
    st.extend_mode = 1;
    trace("SetMonitorExtendMode() = 1");
    return 1;
}

/* Read-back of the eye-protect RGB gains the display holds. */
void GetEyeProtectRGB(double *r, double *g, double *b)
{
    *r = st.eye_r; *g = st.eye_g; *b = st.eye_b;
}
