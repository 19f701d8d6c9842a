namespace ScreenSnipper
{
    /// <summary>
    /// The capture switch of the start command, read apart from the windows.
    /// </summary>
    static class StartupArgs
    {
        /// <summary>
        /// \f full screen, \r rectangle, \w window, \t touch, \a free shape, in any case. Another
        /// switch returns current, so the capture runs in the mode already set.
        /// </summary>
        public static CAPTURE_TYPE CaptureType(string captureSwitch, CAPTURE_TYPE current)
        {
            switch (captureSwitch.ToLower())
            {
                case "\\f":
                    return CAPTURE_TYPE.FULLSCREEN;
                case "\\r":
                    return CAPTURE_TYPE.RECTANGLE;
                case "\\w":
                    return CAPTURE_TYPE.WINDOW;
                case "\\t":
                    return CAPTURE_TYPE.TOUCH;
                case "\\a":
                    return CAPTURE_TYPE.ARBITARY;
                default:
                    return current;
            }
        }
    }
}
