/* Stand-in for user32.dll's SendMessage/PostMessage, for IXBENIX_USBlib (its dllmap): the library reports to its
   host window GBV.Globe.MainFormHandle, which no host sets here (the handle stays zero). As user32 does for a
   handle that names no window, nothing is delivered and 0 comes back. */
#include <stdint.h>

intptr_t SendMessage(void *hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
    (void)hwnd; (void)msg; (void)wparam; (void)lparam;
    return 0;
}

intptr_t PostMessage(void *hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
    (void)hwnd; (void)msg; (void)wparam; (void)lparam;
    return 0;
}
