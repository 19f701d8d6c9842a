/*
 * Defines five hint-step values, RECTANGLE through RESTART, numbered 0 to 4 by default.
 */
namespace ScreenSnipper.Common
{
    public enum HintSteps
    {
        RECTANGLE,
        WINDOW,
        ARBITARY,
        FULLSCREEN,
        RESTART
  }
}
