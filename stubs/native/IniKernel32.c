/* Stand-in for kernel32.dll's INI-file calls (GetPrivateProfileString/Section, WritePrivateProfileString/Section)
   and SetConsoleCtrlHandler: reads and writes real INI files. The W entry points (UTF-16 strings) serve IXBENIX_USBlib,
   the A ones (Mono's Ansi strings, UTF-8) MonitorManageStart; each maps them in its own dllmap. */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t wchar;

typedef struct { char *key; char *val; } Entry;          /* key NULL: a line kept as it is */
typedef struct { char *name; Entry *e; int n; } Section;
typedef struct { Section *s; int n; } Ini;

static char *to_utf8(const wchar *w)
{
    size_t n = 0, i = 0;
    char *out;
    if (!w) return NULL;
    while (w[n]) n++;
    out = malloc(n * 3 + 1);
    for (size_t k = 0; k < n; k++) {
        unsigned c = w[k];
        if (c < 0x80) out[i++] = (char)c;
        else if (c < 0x800) { out[i++] = 0xC0 | (c >> 6); out[i++] = 0x80 | (c & 0x3F); }
        else { out[i++] = 0xE0 | (c >> 12); out[i++] = 0x80 | ((c >> 6) & 0x3F); out[i++] = 0x80 | (c & 0x3F); }
    }
    out[i] = 0;
    return out;
}

/* Copies UTF-8 text into w at pos as UTF-16, at most max units; returns units written. */
static int put_utf16(wchar *w, int pos, int max, const char *s)
{
    const unsigned char *p = (const unsigned char *)s;
    int start = pos;
    while (*p && pos < max) {
        unsigned c = *p++;
        if (c >= 0xE0 && p[0] && p[1]) { c = ((c & 0x0F) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0 && p[0]) { c = ((c & 0x1F) << 6) | (p[0] & 0x3F); p += 1; }
        w[pos++] = (wchar)c;
    }
    return pos - start;
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

static char *path_of_utf8(const char *file)
{
    char *p = file ? strdup(file) : NULL;
    for (char *c = p; c && *c; c++) if (*c == '\\') *c = '/';
    return p;
}

static char *path_of(const wchar *file)
{
    char *u = to_utf8(file), *p = path_of_utf8(u);
    free(u);
    return p;
}

static Section *add_section(Ini *ini, const char *name)
{
    ini->s = realloc(ini->s, sizeof(Section) * (ini->n + 1));
    Section *s = &ini->s[ini->n++];
    s->name = name ? strdup(name) : NULL;
    s->e = NULL;
    s->n = 0;
    return s;
}

static void add_entry(Section *s, const char *key, const char *val)
{
    s->e = realloc(s->e, sizeof(Entry) * (s->n + 1));
    s->e[s->n].key = key ? strdup(key) : NULL;
    s->e[s->n].val = strdup(val);
    s->n++;
}

static void load(Ini *ini, const char *path)
{
    char line[4096];
    FILE *f = fopen(path, "r");
    Section *cur = add_section(ini, NULL);                /* lines before the first section */
    ini->s[0].name = NULL;
    if (!f) return;
    while (fgets(line, sizeof line, f)) {
        char *t = trim(line), *eq;
        if (t == line && (unsigned char)t[0] == 0xEF && (unsigned char)t[1] == 0xBB && (unsigned char)t[2] == 0xBF) t = trim(t + 3);
        if (*t == '[' && strchr(t, ']')) {
            *strchr(t, ']') = 0;
            cur = add_section(ini, trim(t + 1));
        } else if (*t && *t != ';' && (eq = strchr(t, '='))) {
            *eq = 0;
            add_entry(cur, trim(t), trim(eq + 1));
        } else if (*t) {
            add_entry(cur, NULL, t);
        }
    }
    fclose(f);
}

static int save(Ini *ini, const char *path)
{
    FILE *f = fopen(path, "w");
    if (!f) return 0;
    for (int i = 0; i < ini->n; i++) {
        Section *s = &ini->s[i];
        if (s->name) fprintf(f, "[%s]\n", s->name);
        for (int k = 0; k < s->n; k++) {
            if (s->e[k].key) fprintf(f, "%s=%s\n", s->e[k].key, s->e[k].val);
            else fprintf(f, "%s\n", s->e[k].val);
        }
    }
    fclose(f);
    return 1;
}

static void free_ini(Ini *ini)
{
    for (int i = 0; i < ini->n; i++) {
        for (int k = 0; k < ini->s[i].n; k++) { free(ini->s[i].e[k].key); free(ini->s[i].e[k].val); }
        free(ini->s[i].e);
        free(ini->s[i].name);
    }
    free(ini->s);
}

static Section *find_section(Ini *ini, const char *name)
{
    for (int i = 0; i < ini->n; i++)
        if (ini->s[i].name && strcasecmp(ini->s[i].name, name) == 0) return &ini->s[i];
    return NULL;
}

static Entry *find_entry(Section *s, const char *key)
{
    for (int k = 0; s && k < s->n; k++)
        if (s->e[k].key && strcasecmp(s->e[k].key, key) == 0) return &s->e[k];
    return NULL;
}

/* Copies UTF-8 text into buf at pos, as UTF-16 (wide) or as it is, at most max units; returns units written. */
static int put_text(void *buf, int wide, int pos, int max, const char *s)
{
    int n = (int)strlen(s);
    if (wide) return put_utf16(buf, pos, max, s);
    if (n > max - pos) n = max - pos;
    memcpy((char *)buf + pos, s, n);
    return n;
}

static void put_nul(void *buf, int wide, int pos)
{
    if (wide) ((wchar *)buf)[pos] = 0;
    else ((char *)buf)[pos] = 0;
}

/* Writes a list of strings, each ended by \0, and a final \0; cut short it returns size - 2. */
static int put_list(void *buf, int wide, int size, char **items, int n)
{
    int pos = 0;
    if (size < 2) return 0;
    for (int i = 0; i < n; i++) {
        int len = (int)strlen(items[i]);
        if (pos + len + 1 > size - 1) {
            pos += put_text(buf, wide, pos, size - 2, items[i]);
            put_nul(buf, wide, size - 2);
            put_nul(buf, wide, size - 1);
            return size - 2;
        }
        pos += put_text(buf, wide, pos, size - 1, items[i]);
        put_nul(buf, wide, pos++);
    }
    put_nul(buf, wide, pos);
    if (pos == 0 && size > 1) put_nul(buf, wide, 1);
    return pos;
}

static int get_string(const char *sec, const char *k, const char *d, void *buf, int wide, int size, const char *path)
{
    Ini ini = {0};
    int ret = 0;
    load(&ini, path);
    if (!sec || !k) {
        char **items = NULL;
        int n = 0;
        Section *s = sec ? find_section(&ini, sec) : NULL;
        if (!sec) {
            for (int i = 0; i < ini.n; i++) if (ini.s[i].name) { items = realloc(items, sizeof(char *) * (n + 1)); items[n++] = ini.s[i].name; }
        } else if (s) {
            for (int i = 0; i < s->n; i++) if (s->e[i].key) { items = realloc(items, sizeof(char *) * (n + 1)); items[n++] = s->e[i].key; }
        }
        ret = put_list(buf, wide, size, items, n);
        free(items);
    } else if (size > 0) {
        Entry *e = find_entry(find_section(&ini, sec), k);
        const char *v = e ? e->val : (d ? d : "");
        ret = put_text(buf, wide, 0, size - 1, v);
        put_nul(buf, wide, ret);
    }
    free_ini(&ini);
    return ret;
}

int GetPrivateProfileStringW(const wchar *section, const wchar *key, const wchar *def, wchar *buf, int size, const wchar *file)
{
    char *path = path_of(file), *sec = to_utf8(section), *k = to_utf8(key), *d = to_utf8(def);
    int ret = get_string(sec, k, d, buf, 1, size, path);
    free(path); free(sec); free(k); free(d);
    return ret;
}

int GetPrivateProfileStringA(const char *section, const char *key, const char *def, char *buf, int size, const char *file)
{
    char *path = path_of_utf8(file);
    int ret = get_string(section, key, def, buf, 0, size, path);
    free(path);
    return ret;
}

/* The caller reads this buffer with Marshal.PtrToStringAuto, which is UTF-8 under Mono: the lines go out as UTF-8. */
int GetPrivateProfileSectionW(const wchar *section, char *buf, int size, const wchar *file)
{
    Ini ini = {0};
    char *path = path_of(file), *sec = to_utf8(section);
    char **items = NULL;
    int n = 0, ret;
    load(&ini, path);
    Section *s = find_section(&ini, sec);
    for (int i = 0; s && i < s->n; i++) {
        items = realloc(items, sizeof(char *) * (n + 1));
        if (s->e[i].key) {
            items[n] = malloc(strlen(s->e[i].key) + strlen(s->e[i].val) + 2);
            sprintf(items[n], "%s=%s", s->e[i].key, s->e[i].val);
        } else {
            items[n] = strdup(s->e[i].val);
        }
        n++;
    }
    ret = 0;
    for (int i = 0; i < n && size >= 2; i++) {
        int len = (int)strlen(items[i]);
        if (ret + len + 1 > size - 1) { ret = size - 2; break; }
        memcpy(buf + ret, items[i], len + 1);
        ret += len + 1;
    }
    if (size >= 2 && ret < size - 1) buf[ret] = 0;
    for (int i = 0; i < n; i++) free(items[i]);
    free(items);
    free_ini(&ini);
    free(path); free(sec);
    return ret;
}

static int write_string(const char *sec, const char *k, const char *v, const char *path)
{
    Ini ini = {0};
    int ret;
    load(&ini, path);
    Section *s = find_section(&ini, sec);
    if (!k) {
        if (s) { s->n = 0; free(s->name); s->name = NULL; }
    } else if (!v) {
        Entry *e = find_entry(s, k);
        if (e) { free(e->key); e->key = NULL; free(e->val); e->val = strdup(""); }
    } else {
        Entry *e;
        if (!s) s = add_section(&ini, sec);
        e = find_entry(s, k);
        if (e) { free(e->val); e->val = strdup(v); }
        else add_entry(s, k, v);
    }
    ret = save(&ini, path);
    free_ini(&ini);
    return ret;
}

int WritePrivateProfileStringW(const wchar *section, const wchar *key, const wchar *val, const wchar *file)
{
    char *path = path_of(file), *sec = to_utf8(section), *k = to_utf8(key), *v = to_utf8(val);
    int ret = write_string(sec, k, v, path);
    free(path); free(sec); free(k); free(v);
    return ret;
}

int WritePrivateProfileStringA(const char *section, const char *key, const char *val, const char *file)
{
    char *path = path_of_utf8(file);
    int ret = write_string(section, key, val, path);
    free(path);
    return ret;
}

unsigned WritePrivateProfileSectionW(const wchar *section, const wchar *lines, const wchar *file)
{
    Ini ini = {0};
    char *path = path_of(file), *sec = to_utf8(section);
    int ret;
    load(&ini, path);
    Section *s = find_section(&ini, sec);
    if (!s) s = add_section(&ini, sec);
    for (int k = 0; k < s->n; k++) { free(s->e[k].key); free(s->e[k].val); }
    s->n = 0;
    for (const wchar *p = lines; p && *p; ) {
        const wchar *q = p;
        while (*q) q++;
        char *line = to_utf8(p), *eq = strchr(line, '=');
        if (eq) { *eq = 0; add_entry(s, trim(line), trim(eq + 1)); }
        else add_entry(s, NULL, line);
        free(line);
        p = q + 1;
    }
    ret = save(&ini, path);
    free_ini(&ini);
    free(path); free(sec);
    return (unsigned)ret;
}

int GetPrivateProfileString(const wchar *a, const wchar *b, const wchar *c, wchar *d, int e, const wchar *f) { return GetPrivateProfileStringW(a, b, c, d, e, f); }
int GetPrivateProfileSection(const wchar *a, char *b, int c, const wchar *d) { return GetPrivateProfileSectionW(a, b, c, d); }
int WritePrivateProfileString(const wchar *a, const wchar *b, const wchar *c, const wchar *d) { return WritePrivateProfileStringW(a, b, c, d); }
unsigned WritePrivateProfileSection(const wchar *a, const wchar *b, const wchar *c) { return WritePrivateProfileSectionW(a, b, c); }

/* No console events arrive here; the handler is accepted. */
int SetConsoleCtrlHandler(void *handler, int add)
{
    (void)handler; (void)add;
    return 1;
}
