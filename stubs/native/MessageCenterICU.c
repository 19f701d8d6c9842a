/* Stand-in for MessageCenterICU.dll, the message centre's ICU message formatter. It fills a localized
   pattern with the given numbers: "{0}" gives the number, "{0, plural, =0{...} one{...} other{...}}"
   picks the exact match, then "one" for 1, else "other", with '#' standing for the number (the
   English plural rule for every language). The result is written as UTF-16 into the caller's
   buffer; a pattern that names a number not passed fails. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "utf16.h"

typedef struct { char *s; size_t n, cap; } buf_t;

static void put(buf_t *b, const char *s, size_t n)
{
    if (b->n + n + 1 > b->cap) {
        b->cap = (b->n + n + 1) * 2;
        b->s = realloc(b->s, b->cap);
    }
    memcpy(b->s + b->n, s, n);
    b->n += n;
    b->s[b->n] = 0;
}

/* End of the brace group that starts at p (p points at '{'), or NULL. */
static const char *group_end(const char *p)
{
    int depth = 0;
    for (; *p; p++) {
        if (*p == '{') depth++;
        else if (*p == '}' && --depth == 0) return p;
    }
    return NULL;
}

static const char *skip_spaces(const char *p)
{
    while (*p == ' ') p++;
    return p;
}

static int format(buf_t *out, const char *p, const char *end, const int *nums, int count, int hash);

/* p points after "plural,": selectors each followed by a {text} group, up to end. */
static int format_plural(buf_t *out, const char *p, const char *end, const int *nums, int count, int n)
{
    const char *chosen = NULL, *chosen_end = NULL, *one = NULL, *one_end = NULL, *other = NULL, *other_end = NULL;
    char selector[32];
    while ((p = skip_spaces(p)) < end) {
        size_t k = 0;
        while (p < end && *p != '{' && *p != ' ' && k < sizeof selector - 1) selector[k++] = *p++;
        selector[k] = 0;
        p = skip_spaces(p);
        if (p >= end || *p != '{') return 0;
        const char *close = group_end(p);
        if (!close || close > end) return 0;
        if (selector[0] == '=' && atoi(selector + 1) == n && !chosen) { chosen = p + 1; chosen_end = close; }
        else if (strcmp(selector, "one") == 0) { one = p + 1; one_end = close; }
        else if (strcmp(selector, "other") == 0) { other = p + 1; other_end = close; }
        p = close + 1;
    }
    if (!chosen && n == 1 && one) { chosen = one; chosen_end = one_end; }
    if (!chosen) { chosen = other; chosen_end = other_end; }
    if (!chosen) return 0;
    return format(out, chosen, chosen_end, nums, count, n);
}

/* hash >= 0: inside a plural branch, where '#' stands for that number. */
static int format(buf_t *out, const char *p, const char *end, const int *nums, int count, int hash)
{
    char num[16];
    while (p < end) {
        if (*p == '#' && hash >= 0) {
            put(out, num, (size_t)sprintf(num, "%d", hash));
            p++;
        } else if (*p == '{') {
            const char *close = group_end(p);
            if (!close || close > end) return 0;
            const char *q = skip_spaces(p + 1);
            char *after;
            long index = strtol(q, &after, 10);
            if (after == q || index < 0 || index >= count) return 0;
            q = skip_spaces(after);
            if (*q == ',') {
                q = skip_spaces(q + 1);
                if (strncmp(q, "plural", 6) == 0) {
                    q = skip_spaces(q + 6);
                    if (*q != ',') return 0;
                    if (!format_plural(out, q + 1, close, nums, count, nums[index])) return 0;
                } else {
                    put(out, num, (size_t)sprintf(num, "%d", nums[index]));
                }
            } else {
                put(out, num, (size_t)sprintf(num, "%d", nums[index]));
            }
            p = close + 1;
        } else {
            put(out, p, 1);
            p++;
        }
    }
    return 1;
}

uint8_t GetMultiVarStrForDotnet(const uint16_t *localStr, const int *nums, int numsLength,
                                const uint16_t *language, uint8_t *value, int length)
{
    (void)language;
    char *pattern = utf16_to_utf8(localStr);
    buf_t out = { NULL, 0, 0 };
    put(&out, "", 0);
    int ok = format(&out, pattern, pattern + strlen(pattern), nums, numsLength, -1);
    if (ok && value && length > 1) utf8_to_utf16_buffer(value, length, out.s);
    free(out.s);
    free(pattern);
    return ok && value && length > 1;
}
