/* Stand-in for LogHelper.dll, the product's native log writer: LogMessage(level, UTF-16 message) writes
   "<time> <LEVEL> <message>" lines to stderr. */
#include <stdint.h>
#include "utf16.h"

void LogMessage(int level, const uint16_t *message) { log_utf16(level, message); }
