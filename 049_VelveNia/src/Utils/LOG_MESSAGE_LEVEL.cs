/*
 * Four log severities, from 0 for debug to 3 for error, ordered by rising value.
 */
namespace VelveNia.Utils
{
    enum LOG_MESSAGE_LEVEL
    {
        LOG_MESSAGE_LEVEL_DEBUG = 0,
        LOG_MESSAGE_LEVEL_INFO,
        LOG_MESSAGE_LEVEL_WARN,
        LOG_MESSAGE_LEVEL_ERROR,
    }
}
