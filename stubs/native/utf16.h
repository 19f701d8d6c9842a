/* Helpers shared by the native stand-ins: Mono marshals LPWStr (and CharSet.Unicode strings) as UTF-16 on
   Linux too, so the stand-ins convert between UTF-16 and UTF-8, fill callers' UTF-16 buffers and log UTF-16 text. */
#ifndef STANDIN_UTF16_H
#define STANDIN_UTF16_H
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

/* UTF-16 (NUL-terminated) to a malloc'd UTF-8 string. */
static inline char *utf16_to_utf8(const uint16_t *s)
{
    size_t n = 0, o = 0;
    if (!s) s = (const uint16_t *)u"";
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1);
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = 0xC0 | (c >> 6); out[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[o++] = 0xE0 | (c >> 12); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
        else { out[o++] = 0xF0 | (c >> 18); out[o++] = 0x80 | ((c >> 12) & 0x3F); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
    }
    out[o] = 0;
    return out;
}

/* UTF-8 (NUL-terminated) to a malloc'd UTF-16 string. */
static inline uint16_t *utf8_to_utf16(const char *s)
{
    const unsigned char *p = (const unsigned char *)s;
    uint16_t *out = malloc((strlen(s) + 1) * sizeof(uint16_t));
    size_t o = 0;
    while (*p) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        while (more-- && (*p & 0xC0) == 0x80) c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000) { c -= 0x10000; out[o++] = 0xD800 | (c >> 10); out[o++] = 0xDC00 | (c & 0x3FF); }
        else out[o++] = (uint16_t)c;
    }
    out[o] = 0;
    return out;
}

/* UTF-8 text into the caller's byte buffer of length bytes as UTF-16, cut to fit, NUL-terminated. */
static inline void utf8_to_utf16_buffer(void *value, int length, const char *text)
{
    uint16_t *w = utf8_to_utf16(text);
    size_t n = 0;
    while (w[n]) n++;
    size_t max = length > 1 ? (size_t)length / 2 - 1 : 0;
    if (n > max) n = max;
    memset(value, 0, (size_t)length);
    memcpy(value, w, n * 2);
    free(w);
}

/* One "<time> <LEVEL> <message>" line to stderr, for the stand-ins of the product's log writers. */
static inline void log_utf16(int level, const uint16_t *message)
{
    static const char *names[] = { "DEBUG", "INFO", "WARN", "ERROR" };
    char stamp[32];
    time_t now = time(NULL);
    strftime(stamp, sizeof stamp, "%Y-%m-%d %H:%M:%S", localtime(&now));
    char *text = utf16_to_utf8(message);
    fprintf(stderr, "%s %s %s\n", stamp, level >= 0 && level < 4 ? names[level] : "LOG", text);
    free(text);
}
#endif
