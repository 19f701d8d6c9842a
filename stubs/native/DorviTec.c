/* Stand-in for DorviTec.dll, the product's native crash handler: it records the registration
   (show-dump-window, restart, language) and, on Linux, has no dump to write. */
#include <stdio.h>
#include <stdlib.h>
static int registered, show_dump, restart, lang;
void RegisterCrashHandler(int isShowDumpWnd, int ifRestart, int langType)
{
    registered = 1; show_dump = isShowDumpWnd; restart = ifRestart; lang = langType;
    if (getenv("DORVITEC_TRACE"))
        fprintf(stderr, "DorviTec: crash handler registered (dump window %d, restart %d, language %d)\n",
                show_dump, restart, lang);
}
