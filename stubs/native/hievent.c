/* Stand-in for hievent.dll, the product's usage-event reporter: an event collects its key/value pairs and
   HiEventReport writes "hievent <id> key=value ..." to the file named by STANDIN_TRACE (no server is reached). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { uint32_t id; char *text; size_t len; } event_t;

static void append(event_t *e, const char *key, const char *value)
{
    size_t add = strlen(key) + strlen(value) + 2;
    e->text = realloc(e->text, e->len + add + 1);
    sprintf(e->text + e->len, " %s=%s", key, value);
    e->len += add;
}

void *HiEventCreate(uint32_t eventid)
{
    event_t *e = calloc(1, sizeof *e);
    e->id = eventid;
    e->text = calloc(1, 1);
    return e;
}

int HiEventPutString(void *hievent, const char *key, const char *value)
{
    if (!hievent || !key) return -1;
    append(hievent, key, value ? value : "");
    return 0;
}

int HiEventPutInteger(void *hievent, const char *key, uint64_t value)
{
    char number[24];
    if (!hievent || !key) return -1;
    snprintf(number, sizeof number, "%llu", (unsigned long long)value);
    append(hievent, key, number);
    return 0;
}

void *HiEventReport(void *hievent)
{
    event_t *e = hievent;
    const char *path = getenv("STANDIN_TRACE");
    FILE *f = path ? fopen(path, "a") : NULL;
    if (e && f) fprintf(f, "hievent %u%s\n", e->id, e->text);
    if (f) fclose(f);
    return hievent;
}

void *HiEventDestroy(void *hievent)
{
    event_t *e = hievent;
    if (e) { free(e->text); free(e); }
    return NULL;
}
