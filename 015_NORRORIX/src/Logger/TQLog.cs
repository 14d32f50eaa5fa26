/*
 * Shared static LogHandler, obtained from LoggerFactory.GetLogHandler(null) when the type
 * initializes.
 */
namespace NORRORIX.Logger
{
	public class TQLog
	{
		public TQLog() { }

		public static LogHandler Instance = LoggerFactory.GetLogHandler(null);
	}

}
