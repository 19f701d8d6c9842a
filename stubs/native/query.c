/* Stand-in for the Windows query.dll: LoadIFilter hands back an IFilter (a COM object: IUnknown, Init, GetChunk,
   GetText) over the file's own text. Office Open XML files (.docx, .xlsx, .pptx) are zip packages: the filter reads
   their text parts (word/document.xml, xl/sharedStrings.xml, ppt/slides/slideN.xml), one chunk per paragraph
   (shared string), from the text elements (w:t, t, a:t). Deflated parts are inflated by the system zlib
   (libz.so.1, loaded at run time). For any other file (the older binary .doc/.xls/.ppt included) no filter is
   found: E_FAIL, "cannot parse". */
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "utf16.h"

#define S_OK 0
#define E_FAIL ((int)0x80004005)
#define E_NOTIMPL ((int)0x80004001)
#define E_NOINTERFACE ((int)0x80004002)
#define FILTER_E_END_OF_CHUNKS ((int)0x80041700)
#define FILTER_E_NO_MORE_TEXT ((int)0x80041709)
#define CHUNK_TEXT 1
#define CHUNK_EOP 3

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } Guid;
static const Guid IID_IUnknown = { 0x00000000, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const Guid IID_IFilter = { 0x89BCB740, 0x6119, 0x101A, { 0xBC, 0xB7, 0x00, 0xDD, 0x01, 0x06, 0x55, 0xAF } };

/* As FileParser declares them (IFilterParser.cs). */
typedef struct { uint32_t ulKind, propid; void *lpwstr; } PropSpec;
typedef struct { Guid guidPropSet; PropSpec psProperty; } FullPropSpec;
typedef struct { uint32_t idChunk, breakType, flags, locale; FullPropSpec attribute;
                 uint32_t idChunkSource, cwcStartSource, cwcLenSource; } StatChunk;

typedef struct Filter Filter;
typedef struct {
    int (*QueryInterface)(Filter *, const Guid *, void **);
    uint32_t (*AddRef)(Filter *);
    uint32_t (*Release)(Filter *);
    int (*Init)(Filter *, uint32_t, uint32_t, const FullPropSpec *, uint32_t *);
    int (*GetChunk)(Filter *, StatChunk *);
    int (*GetText)(Filter *, uint32_t *, uint16_t *);
    int (*GetValue)(Filter *, void **);
    int (*BindRegion)(Filter *, uint64_t, uint32_t, const Guid *, void **);
} FilterVtbl;

struct Filter {
    const FilterVtbl *vtbl;
    uint32_t refs;
    uint16_t **chunks;   /* paragraph texts, UTF-16 */
    int count, current; /* current: -1 before the first GetChunk */
    size_t pos;          /* units of the current chunk already handed out */
};

/* Zip package: the named part, inflated, NUL-terminated (NULL when absent). */
typedef struct { const unsigned char *next_in; unsigned avail_in; unsigned long total_in;
                 unsigned char *next_out; unsigned avail_out; unsigned long total_out;
                 const char *msg; void *state; void *zalloc, *zfree, *opaque;
                 int data_type; unsigned long adler, reserved; } ZStream;

static unsigned rd16(const unsigned char *p) { return p[0] | p[1] << 8; }
static unsigned rd32(const unsigned char *p) { return rd16(p) | (unsigned)rd16(p + 2) << 16; }

static char *inflate_raw(const unsigned char *in, size_t len, size_t out_len)
{
    static void *zlib;
    int (*init)(ZStream *, int, const char *, int), (*run)(ZStream *, int), (*end)(ZStream *);
    ZStream z = {0};
    char *out = malloc(out_len + 1);
    if (!zlib) zlib = dlopen("libz.so.1", RTLD_NOW);
    init = zlib ? (int (*)(ZStream *, int, const char *, int))dlsym(zlib, "inflateInit2_") : NULL;
    run = zlib ? (int (*)(ZStream *, int))dlsym(zlib, "inflate") : NULL;
    end = zlib ? (int (*)(ZStream *))dlsym(zlib, "inflateEnd") : NULL;
    if (!init || !run || !end || init(&z, -15, "1.2", (int)sizeof z) != 0) { free(out); return NULL; }
    z.next_in = in; z.avail_in = (unsigned)len;
    z.next_out = (unsigned char *)out; z.avail_out = (unsigned)out_len;
    run(&z, 4 /* Z_FINISH */);
    out[z.total_out] = 0;
    end(&z);
    return out;
}

static char *zip_part(const unsigned char *zip, size_t size, const char *name)
{
    size_t eocd = size >= 22 ? size - 22 : 0, dir, n = strlen(name);
    while (eocd > 0 && rd32(zip + eocd) != 0x06054b50) eocd--;
    if (size < 22 || rd32(zip + eocd) != 0x06054b50) return NULL;
    dir = rd32(zip + eocd + 16);
    for (unsigned i = 0, entries = rd16(zip + eocd + 10); i < entries && dir + 46 <= size; i++) {
        const unsigned char *e = zip + dir;
        unsigned name_len = rd16(e + 28), method = rd16(e + 10);
        size_t csize = rd32(e + 20), usize = rd32(e + 24), local = rd32(e + 42), data;
        if (rd32(e) != 0x02014b50) return NULL;
        if (name_len == n && memcmp(e + 46, name, n) == 0 && local + 30 <= size) {
            data = local + 30 + rd16(zip + local + 26) + rd16(zip + local + 28);
            if (data + csize > size) return NULL;
            if (method == 8) return inflate_raw(zip + data, csize, usize);
            if (method != 0) return NULL;
            char *out = malloc(csize + 1);
            memcpy(out, zip + data, csize);
            out[csize] = 0;
            return out;
        }
        dir += 46 + name_len + rd16(e + 30) + rd16(e + 32);
    }
    return NULL;
}

/* Appends the UTF-8 of code point c. */
static size_t put_utf8(char *o, unsigned c)
{
    if (c < 0x80) { o[0] = (char)c; return 1; }
    if (c < 0x800) { o[0] = 0xC0 | c >> 6; o[1] = 0x80 | (c & 0x3F); return 2; }
    if (c < 0x10000) { o[0] = 0xE0 | c >> 12; o[1] = 0x80 | (c >> 6 & 0x3F); o[2] = 0x80 | (c & 0x3F); return 3; }
    o[0] = 0xF0 | c >> 18; o[1] = 0x80 | (c >> 12 & 0x3F); o[2] = 0x80 | (c >> 6 & 0x3F); o[3] = 0x80 | (c & 0x3F);
    return 4;
}

static void add_chunk(Filter *f, char *text, size_t *len)
{
    if (*len == 0) return;
    text[*len] = 0;
    f->chunks = realloc(f->chunks, sizeof *f->chunks * (f->count + 1));
    f->chunks[f->count++] = utf8_to_utf16(text);
    *len = 0;
}

/* The text of the part's text elements (local name "t"), a chunk at the end of each paragraph ("p", or "si"
   for a shared string). */
static void read_part(Filter *f, const char *xml)
{
    char *text = malloc(strlen(xml) + 1);
    size_t len = 0;
    int in_text = 0;
    for (const char *p = xml; *p; ) {
        if (*p == '<') {
            const char *name = p + 1, *end = strchr(p, '>'), *local;
            size_t n;
            int closing = *name == '/';
            if (!end) break;
            if (closing) name++;
            n = strcspn(name, " \t\r\n/>");
            local = memchr(name, ':', n) ? (const char *)memchr(name, ':', n) + 1 : name;
            n -= local - name;
            if (n == 1 && *local == 't') in_text = !closing && end[-1] != '/';
            else if (closing && ((n == 1 && *local == 'p') || (n == 2 && memcmp(local, "si", 2) == 0))) add_chunk(f, text, &len);
            p = end + 1;
        } else if (!in_text) {
            p++;
        } else if (*p == '&') {
            const char *semi = strchr(p, ';');
            unsigned c = '&';
            if (semi && p[1] == '#') c = (unsigned)strtoul(p + 2 + (p[2] == 'x'), NULL, p[2] == 'x' ? 16 : 10);
            else if (semi && !strncmp(p, "&lt;", 4)) c = '<';
            else if (semi && !strncmp(p, "&gt;", 4)) c = '>';
            else if (semi && !strncmp(p, "&quot;", 6)) c = '"';
            else if (semi && !strncmp(p, "&apos;", 6)) c = '\'';
            len += put_utf8(text + len, c);
            p = semi ? semi + 1 : p + 1;
        } else {
            text[len++] = *p++;
        }
    }
    add_chunk(f, text, &len);
    free(text);
}

static int filter_query(Filter *f, const Guid *iid, void **out)
{
    if (memcmp(iid, &IID_IUnknown, sizeof *iid) && memcmp(iid, &IID_IFilter, sizeof *iid)) { *out = NULL; return E_NOINTERFACE; }
    f->refs++;
    *out = f;
    return S_OK;
}

static uint32_t filter_addref(Filter *f) { return ++f->refs; }

static uint32_t filter_release(Filter *f)
{
    uint32_t refs = --f->refs;
    if (refs == 0) {
        for (int i = 0; i < f->count; i++) free(f->chunks[i]);
        free(f->chunks);
        free(f);
    }
    return refs;
}

static int filter_init(Filter *f, uint32_t flags, uint32_t count, const FullPropSpec *attributes, uint32_t *out_flags)
{
    (void)flags; (void)count; (void)attributes;
    f->current = -1;
    if (out_flags) *out_flags = 0;
    return S_OK;
}

static int filter_get_chunk(Filter *f, StatChunk *stat)
{
    if (f->current + 1 >= f->count) return FILTER_E_END_OF_CHUNKS;
    f->current++;
    f->pos = 0;
    memset(stat, 0, sizeof *stat);
    stat->idChunk = stat->idChunkSource = (uint32_t)f->current + 1;
    stat->breakType = CHUNK_EOP;
    stat->flags = CHUNK_TEXT;
    return S_OK;
}

/* At most *size - 1 units and a NUL; *size becomes the units written. */
static int filter_get_text(Filter *f, uint32_t *size, uint16_t *buf)
{
    const uint16_t *text = f->current >= 0 && f->current < f->count ? f->chunks[f->current] : NULL;
    size_t left = 0, n;
    while (text && text[f->pos + left]) left++;
    if (left == 0 || *size < 2) { *size = 0; return FILTER_E_NO_MORE_TEXT; }
    n = left < *size - 1 ? left : *size - 1;
    memcpy(buf, text + f->pos, n * sizeof *buf);
    buf[n] = 0;
    f->pos += n;
    *size = (uint32_t)n;
    return S_OK;
}

static int filter_get_value(Filter *f, void **value) { (void)f; (void)value; return E_NOTIMPL; }

static int filter_bind_region(Filter *f, uint64_t a, uint32_t b, const Guid *iid, void **out)
{
    (void)f; (void)a; (void)b; (void)iid; (void)out;
    return E_NOTIMPL;
}

static const FilterVtbl filter_vtbl = { filter_query, filter_addref, filter_release, filter_init,
                                        filter_get_chunk, filter_get_text, filter_get_value, filter_bind_region };

int LoadIFilter(const uint16_t *pwcsPath, void *pUnkOuter, void **ppIUnk)
{
    char *path = utf16_to_utf8(pwcsPath), *part;
    FILE *file = fopen(path, "rb");
    unsigned char *zip = NULL;
    long size = 0;
    int parts = 0;
    Filter *f = calloc(1, sizeof *f);
    (void)pUnkOuter;
    if (file && fseek(file, 0, SEEK_END) == 0 && (size = ftell(file)) > 0) {
        zip = malloc(size);
        rewind(file);
        size = (long)fread(zip, 1, size, file);
    }
    if (file) fclose(file);
    if (zip) {
        if ((part = zip_part(zip, size, "word/document.xml"))) { read_part(f, part); free(part); parts++; }
        if ((part = zip_part(zip, size, "xl/sharedStrings.xml"))) { read_part(f, part); free(part); parts++; }
        for (int i = 1; ; i++) {
            char name[64];
            snprintf(name, sizeof name, "ppt/slides/slide%d.xml", i);
            if (!(part = zip_part(zip, size, name))) break;
            read_part(f, part);
            free(part);
            parts++;
        }
    }
    free(zip);
    free(path);
    if (parts == 0) {
        free(f);
        if (ppIUnk) *ppIUnk = NULL;
        return E_FAIL;
    }
    f->vtbl = &filter_vtbl;
    f->refs = 1;
    f->current = -1;
    *ppIUnk = f;
    return S_OK;
}
