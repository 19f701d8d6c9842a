/* Stand-in for the Windows query.dll: LoadIFilter finds no registered IFilter for any file here,
   so office documents report "cannot parse". */
#include <stddef.h>

int LoadIFilter(const void *pwcsPath, void *pUnkOuter, void **ppIUnk)
{
    (void)pwcsPath;
    (void)pUnkOuter;
    if (ppIUnk)
        *ppIUnk = NULL;
    return (int)0x80004005; /* E_FAIL */
}
