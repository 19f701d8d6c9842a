/* Stand-in for DorviTec.dll, the product's native crash handler: it records the registration
   (show-dump-window, restart, language) and, on Linux, has no dump to write. Each call is appended to
   the file named by STANDIN_TRACE when that is set. */
#include <stdio.h>
#include <stdlib.h>
static int registered, show_dump, restart, lang;
void RegisterCrashHandler(int isShowDumpWnd, int ifRestart, int langType)
{
    registered = 1; show_dump = isShowDumpWnd; restart = ifRestart; lang = langType;
    const char *path = getenv("STANDIN_TRACE");
    FILE *f = path ? fopen(path, "a") : NULL;
    if (f) {
        fprintf(f, "DorviTec.RegisterCrashHandler(%d, %d, %d)\n", show_dump, restart, lang);
        fclose(f);
    }
}
