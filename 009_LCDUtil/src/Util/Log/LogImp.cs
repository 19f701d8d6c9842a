/*
 * Holds the level constants and the writer used by the Log front end, which stamps each line with
 * the local time, type, tag and message.
 */
namespace Util.Log
{
	public partial class Log
	{
		public const int LEVEL_INFO = 0;
		public const int LEVEL_DEBUG = 1;
		public const int LEVEL_WARNING = 2;
		public const int LEVEL_ERROR = 3;
		public static void Intance()
		{
		}

		private class LogImp : ILog
		{
			private System.Diagnostics.TextWriterTraceListener logHolder = new System.Diagnostics.TextWriterTraceListener("application.log", "LogHelper");

			public void writeLine(string type, string tag, string message)
			{
				logHolder.WriteLine(string.Format("{0} {1} {2} {3}", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), type, tag, message));
				// Flushing after every line puts each entry in application.log at once instead of
				// leaving it buffered.
				logHolder.Flush();
			}
		}

		public interface ILog
		{
			void writeLine(string type, string tag, string message);
		}
	}
}
