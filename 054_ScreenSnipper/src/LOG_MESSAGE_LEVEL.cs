/*
 * Log severity levels, numbered upward from debug at 0 to error at 3.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace ScreenSnipper
{
    enum LOG_MESSAGE_LEVEL
    {
        LOG_MESSAGE_LEVEL_DEBUG = 0,
        LOG_MESSAGE_LEVEL_INFO = 1,
        LOG_MESSAGE_LEVEL_WARN = 2,
        LOG_MESSAGE_LEVEL_ERROR = 3,
    }
}
