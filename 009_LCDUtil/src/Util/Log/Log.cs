/*
 * Static logging front end: each method writes only when the current level is at least its
 * threshold, passing a one-letter type, the tag and the message to one shared writer.
 */
namespace Util.Log
{
	public partial class Log
	{
		private static ILog intance = new LogImp();

		static int mLogLevel = LEVEL_INFO;
		public static ILog mLogImp { get; set; }

		public static void setLevel(int level)
		{
			mLogLevel = level;
		}

		public static void i(string tag, string message)
		{
			if (mLogLevel >= LEVEL_INFO)
				intance.writeLine("I", tag, message);
		}

		public static void d(string tag, string message)
		{
			// At the default level 0 this is skipped; setLevel(1) or higher lets debug lines
			// through.
			if (mLogLevel >= LEVEL_DEBUG)
				intance.writeLine("D", tag, message);
		}

		public static void w(string tag, string message)
		{
			if (mLogLevel >= LEVEL_WARNING)
				intance.writeLine("W", tag, message);
		}

		public static void e(string tag, string message)
		{
			if (mLogLevel >= LEVEL_INFO)
				intance.writeLine("E", tag, message);
		}
	}
}
