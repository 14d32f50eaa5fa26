/*
 * Appends log entries to one file in isolated storage, shared by all instances through static
 * state. The store is opened once per process; if that fails with anything other than an
 * isolated-storage error, the error goes to the console and every later write is dropped. Writes
 * are serialized by locking the store, and any write failure is swallowed.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace SelreVel.Logging.AspenLog
{
	internal class IsolatedStorageLogger : ILogger
	{
		static IsolatedStorageFile store;
		static string logFileName;

		static IsolatedStorageLogger()
		{
			store = null;
			logFileName = "SelreVel.log";

			try
			{
				store = IsolatedStorageFile.GetUserStoreForApplication();
			}
			catch (IsolatedStorageException)
			{
				// Without an application identity (Mono, or desktop .NET outside ClickOnce) the
				// per-user store of this assembly takes its place.
				store = IsolatedStorageFile.GetUserStoreForAssembly();
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
		}

		internal IsolatedStorageLogger()
		{
		}

		#region ILogger Members

		public void Log(LogLevel level, object message, Exception exception)
		{
			if (store == null)
			{
				return;
			}

			lock (store)
			{
				try
				{
					using (IsolatedStorageFileStream fs = new IsolatedStorageFileStream(logFileName, FileMode.OpenOrCreate, FileAccess.Write, store))
					{
						// OpenOrCreate keeps existing contents but starts at offset 0; seeking to
						// the end makes each entry append instead of overwriting.
						fs.Seek(0, SeekOrigin.End);

						using (StreamWriter sw = new StreamWriter(fs))
						{
							sw.Write(DateTime.Now.ToString("M/dd/yyyy HH:mm:ss.ffff") + " ");
							sw.Write(level.ToString());
							sw.Write(" - ");

							if (message != null)
							{
								sw.WriteLine(message);
							}

							// An entry with only an exception puts its text right after the dash,
							// and one with neither gets (null).
							if (exception != null)
							{
								sw.WriteLine(exception.ToString());
							}
							else if (message == null)
							{
								sw.WriteLine("(null)");
							}
						}
					}
				}
				catch
				{
					return;
				}
			}
		}

		#endregion
	}
}
