/*
 * Ranks log message severity, from debug (0) up to error (3).
 */
using System.Runtime.ConstrainedExecution;

namespace WeLook.Common
{
    internal enum LOG_MESSAGE_LEVEL
    {
        LOG_MESSAGE_LEVEL_DEBUG = 0,
        LOG_MESSAGE_LEVEL_INFO = 1,
        LOG_MESSAGE_LEVEL_WARN = 2,
        LOG_MESSAGE_LEVEL_ERROR = 3
    };
}
