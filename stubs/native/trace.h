/* Shared by the native stand-ins: STANDIN_TRACE_FUNCTION(name) defines trace(fmt, ...), which appends one
   "<name>.<call>" line to the file named by STANDIN_TRACE when that is set. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>

static void trace_line(const char *name, const char *fmt, va_list ap)
{
    const char *path = getenv("STANDIN_TRACE");
    FILE *f = path ? fopen(path, "a") : NULL;
    if (!f) return;
    fprintf(f, "%s.", name);
    vfprintf(f, fmt, ap);
    fputc('\n', f);
    fclose(f);
}

#define STANDIN_TRACE_FUNCTION(name) \
    static void trace(const char *fmt, ...) \
    { \
        va_list ap; \
        va_start(ap, fmt); \
        trace_line(name, fmt, ap); \
        va_end(ap); \
    }
