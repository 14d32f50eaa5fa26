using System;
using System.IO;

namespace SelreVel.IO
{
	/// <summary>
	/// Splits a server path into its branch and the path within that branch: "G:/a/b" gives
	/// branch 1 (global) and "a/b", "S:/x/" gives branch 2 (subscription) and "x/", anything else
	/// is the user branch 0. A trailing separator is kept.
	/// </summary>
	internal class ServerFilePath
	{
		public ServerFilePath(string path)
		{
			if (path == null) throw new ArgumentNullException("path");
			Branch = ServerFileSystem.User;
			if (path.StartsWith(ServerFileSystem.GlobalPrefix))
			{
				path = path.Substring(ServerFileSystem.GlobalPrefix.Length);
				Branch = ServerFileSystem.Global;
			}
			else if (path.StartsWith(ServerFileSystem.SubscriptionPrefix))
			{
				path = path.Substring(ServerFileSystem.SubscriptionPrefix.Length);
				Branch = ServerFileSystem.Subscription;
			}
			Path = path.TrimStart(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
		}

		public int Branch { get; private set; }

		public string Path { get; private set; }
	}
}
