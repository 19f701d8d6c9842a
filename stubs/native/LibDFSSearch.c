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
