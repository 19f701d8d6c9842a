/* Stand-in for LibDFSSearch.dll, the product's native search-service library: IsGaokun() answers
   that this machine is not that device model, and DataReport() hands usage data to no server
   (it only prints it when LIBDFSSEARCH_TRACE is set). */
#include <stdint.h>
#include <stdio.h>
#include "utf16.h"

int IsGaokun(void)
{
    return 0;
}

void DataReport(const uint16_t *id, const uint16_t *msg)
{
    if (!getenv("LIBDFSSEARCH_TRACE"))
        return;
    char *id8 = utf16_to_utf8(id), *msg8 = utf16_to_utf8(msg);
    fprintf(stderr, "LibDFSSearch: DataReport %s %s\n", id8, msg8);
    free(id8);
    free(msg8);
}

/* Shell links for the program plug-in: CreatLinkFile(path, outPath) writes a stand-in link file at
   outPath holding the target path as UTF-8, and GetLinkTarget(lnkPath, targetPath, len) reads such a
   file back into the caller's UTF-16 buffer of len characters (empty when it cannot be read). */
int CreatLinkFile(const uint16_t *path, const uint16_t *outPath)
{
    char *target = utf16_to_utf8(path), *out = utf16_to_utf8(outPath);
    FILE *f = fopen(out, "w");
    int ok = f != NULL && fputs(target, f) >= 0;
    if (f && fclose(f) != 0)
        ok = 0;
    free(target);
    free(out);
    return ok;
}

void GetLinkTarget(const uint16_t *lnkPath, uint16_t *targetPath, int len)
{
    if (!targetPath || len <= 0)
        return;
    targetPath[0] = 0;
    char *lnk = utf16_to_utf8(lnkPath);
    FILE *f = fopen(lnk, "r");
    free(lnk);
    if (!f)
        return;
    char buf[4096];
    size_t n = fread(buf, 1, sizeof buf - 1, f);
    fclose(f);
    buf[n] = 0;
    uint16_t *wide = utf8_to_utf16(buf);
    int i = 0;
    for (; i < len - 1 && wide[i]; i++)
        targetPath[i] = wide[i];
    targetPath[i] = 0;
    free(wide);
}
