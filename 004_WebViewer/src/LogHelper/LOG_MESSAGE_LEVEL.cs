namespace LogHelper
{
    /// <summary>
    /// Levels of LogHelper.dll's LogMessage, rising with severity.
    /// </summary>
    enum LOG_MESSAGE_LEVEL
    {
        LOG_MESSAGE_LEVEL_DEBUG = 0,
        LOG_MESSAGE_LEVEL_INFO = 1,
        LOG_MESSAGE_LEVEL_WARN = 2,
        LOG_MESSAGE_LEVEL_ERROR = 3,
    }
}
