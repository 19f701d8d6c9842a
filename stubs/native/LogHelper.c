/* Stand-in for LogHelper.dll, the product's native log writer: LogMessage(level, UTF-16 message) writes
   "<time> <LEVEL> <message>" lines to stderr. */
#include <stdint.h>
#include <stdio.h>
#include <time.h>
#include "utf16.h"

void LogMessage(int level, const uint16_t *message)
{
    static const char *names[] = { "DEBUG", "INFO", "WARN", "ERROR" };
    char stamp[32];
    time_t now = time(NULL);
    strftime(stamp, sizeof stamp, "%Y-%m-%d %H:%M:%S", localtime(&now));
    char *text = utf16_to_utf8(message);
    fprintf(stderr, "%s %s %s\n", stamp, level >= 0 && level < 4 ? names[level] : "LOG", text);
    free(text);
}
