/*
 * Orders log severities from debug at zero up to error at three.
 */
namespace PriteRa.Common
{
    enum LOG_MESSAGE_LEVEL
    {
        LOG_MESSAGE_LEVEL_DEBUG = 0,
        LOG_MESSAGE_LEVEL_INFO,
        LOG_MESSAGE_LEVEL_WARN,
        LOG_MESSAGE_LEVEL_ERROR
    };
}
