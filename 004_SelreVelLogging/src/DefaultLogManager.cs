/*
 * Hands out dummy logs that discard everything; each request yields a fresh instance and level
 * settings are ignored.
 */
namespace SelreVel.Logging
{
	internal class DefaultLogManager : ILogManager
	{
		internal DefaultLogManager()
		{
		}

		#region ILogManager Members

		public ILog GetLog(string name)
		{
			return new Log();
		}

		public ILog GetLog(System.Type type)
		{
			return new Log();
		}

		public void SetDefaultLogLevel(LogLevel level)
		{
		}

		public void SetLogLevel(string name, LogLevel level)
		{
		}

		#endregion
	}
}
