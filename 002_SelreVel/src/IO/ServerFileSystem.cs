/*
 * Maps Aspen file-system operations onto requests to an IClientDataHandler, which it also exposes
 * to the ServerFile and ServerDirectory nodes it creates. Each path is parsed into a branch number
 * and a branch-relative path before a request is made. Directory replies arrive as raw bytes,
 * which ParseDirResponse turns into nodes. Existence checks and file info each cost a server round
 * trip.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.IO;

namespace SelreVel.IO
{
	/// <summary>
	/// This class wraps a File System on the Beltalia.
	/// </summary>
	internal class ServerFileSystem : AspenFileSystem
	{
		IClientDataHandler clientDataHandler;
		public const string GlobalPrefix = "G:";
		public const string SubscriptionPrefix = "S:";
		public const string PathSeparator = "/";

		public const int Subscription = 2;
		public const int Global = 1;
		public const int User = 0;
		
		public ServerFileSystem(IClientDataHandler clientDataHandler)
		{
			this.clientDataHandler = clientDataHandler;
		}
		
		public IClientDataHandler ClientDataHandler { get { return clientDataHandler; } }
		public Dispatcher Dispatcher { get { return Dispatcher.CurrentDispatcher; } }
		
		#region IAspenFileSystem Members

		public override IAspenFile CopyFile(IAspenFile sourceFile, string destFilePath, out string errString)
		{
			// The source must be a ServerFile, or the cast throws InvalidCastException; the copy
			// stays in the source's branch.
			return ((ServerFile)sourceFile).copyFile( destFilePath, out errString);
		}

		public override IAspenDirectory CreateDirectory(string path, out string errString)
		{
			errString = null;
			// The trailing '/' is added before parsing and is kept in the returned directory's
			// path.
			if (!path.EndsWith("/")) path += "/";
			ServerFilePath fp = new ServerFilePath(path);
			int branch = fp.Branch;
			// No directory request is used: a one-byte file named tmp.txt is written under the
			// directory path and then deleted.
			byte[] dummyBytes = new byte[1];
			dummyBytes[0] = 0;
			string tmpPath = fp.Path + "tmp.txt";
			ClientDataResponse cdr = clientDataHandler.ClientDataWriteFile(branch, tmpPath, dummyBytes);
			if (!cdr.Success)
			{
				errString = "Failed to write tmp file to path " + path;
				return null;
			}
			cdr = clientDataHandler.ClientDataDelete(branch, tmpPath);
			if (!cdr.Success)
			{
				errString = "Failed to delete tmp file " + tmpPath;
			}
			return new ServerDirectory(this, path);
		}

		public override IAspenFile CreateFile(string path, out string errString)
		{
			errString = null;
			return new ServerFile( this, path);
		}

		public override bool DirectoryExists(string path)
		{
			string errString;
			// A failed request or an exception gives null info, so the check returns false.
			AspenFileInfo afi = GetFileInfo(path, out errString);
			return (afi != null && afi.Exists && afi.IsDirectory);
		}

		public override bool FileExists(string path)
		{
			string errString;
			AspenFileInfo afi = GetFileInfo(path, out errString);
			return (afi != null && afi.Exists && !afi.IsDirectory);
		}

		public override List<IAspenNode> GetDirectoryListing(string path, bool recursive, out string errString)
		{
			List<IAspenNode> list = new List<IAspenNode>();
			errString = null;
			try
			{
				ServerFilePath fp = new ServerFilePath(path);
				int branch = fp.Branch;
				// Recursion is left to the server through this flag instead of walking
				// subdirectories here.
				ClientDataResponse cdr = clientDataHandler.ClientDataDir( 
					branch, fp.Path, recursive);
				if (!cdr.Success)
				{
					errString = "Failed to get dir listing from server for path " + path;
					return list;
				}
				list = ParseDirResponse( branch, cdr.Data);
			}
			catch (Exception ex)
			{
				errString = ex.ToString();
			}
			return list;
		}

		public override AspenFileInfo GetFileInfo(string path, out string errString)
		{
			AspenFileInfo info = null;
			errString = null;
			try
			{
				ServerFilePath fp = new ServerFilePath(path);
				ClientDataResponse cdr = clientDataHandler.ClientDataGetFileInfo( 
					fp.Branch, fp.Path);
				if (!cdr.Success)
				{
					errString = "Failed to get file info from server for path " + path;
					// On failure null is returned, not an AspenFileInfo marked as missing.
					return info;
				}
				info = new AspenFileInfo( cdr);
			}
			catch (Exception ex)
			{
				errString = ex.ToString();
			}
			return info;
		}

		#endregion
		
		/// <summary>
		/// Builds a display path: "G:/docs/a.txt" gives "Global/docs/a.txt", and "/notes/" gives
		/// "User/notes", because separators are trimmed from both ends of the remainder.
		/// </summary>
		public override string ExpandPath(string path)
		{
			if (path == null) throw new ArgumentNullException();
			string branch;
			if (path.StartsWith(ServerFileSystem.GlobalPrefix))
			{
				path = path.Substring(ServerFileSystem.GlobalPrefix.Length);
				branch = "Global";
			}
			else if (path.StartsWith(ServerFileSystem.SubscriptionPrefix))
			{
				path = path.Substring(ServerFileSystem.SubscriptionPrefix.Length);
				branch = "Subscription";
			}
			else branch = "User";
			return branch + "/" + path.Trim(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		}
		
		/// <summary>
		/// Reads an unsigned little-endian 16-bit value: the bytes 0x05, 0x01 give 5 + 256 = 261.
		/// </summary>
		static int unpack2ByteNum(byte[] src, int offset)
		{
			return (src[offset] & 0xFF) + ((src[offset+1]&0xFF)<<8);
		}
		
		/// <summary>
		/// A branch 2 reply is a sequence of records. Each record holds a flag byte (bit 0 read,
		/// bit 1 write, bit 3 description), a two-byte name count, an optional NUL-terminated
		/// description and directory path, and then that many NUL-terminated names. Other branches
		/// send only NUL-separated names. Each byte maps to one char.
		/// </summary>
		public List<IAspenNode> ParseDirResponse( int branch, byte[] data)
		{
			List<IAspenNode> list = new List<IAspenNode>();
			if (data != null)
			{
				if (branch == 2)
				{
					int i=0;
					bool firstTime = true;
					while (i < data.Length)
					{
						byte bitFlags = data[i++];
						
						bool isRead = (bitFlags & 1) != 0;
						bool isWrite = (bitFlags & 2) != 0;
						bool hasDesc = (bitFlags & 8) != 0;
						
						int numFiles = unpack2ByteNum(data, i);
						i += 2;
						
						// The first record yields a directory node only when it carries a
						// description, while every later record adds one for its path, with '/'
						// appended when missing.
						if (!firstTime || hasDesc)
						{
							int i2 = i;
							while (data[i] != 0) i++;
							int len = i - i2;
							char[] desc = new char[len];
							// Copies the bytes before the terminator in order: with len 3, j = 3,
							// 2, 1 reads data[i-3], data[i-2] and data[i-1].
							for (int j=len; j>0; j--)
							{
								desc[len-j] = (char)data[i-j];
							}
							string descString = new string(desc);
							i++;

							i2 = i;
							while (data[i] != 0) i++;
							len = i - i2;
							char[] path = new char[len];
							for (int j=len; j>0; j--)
							{
								path[len-j] = (char)data[i-j];
							}
							string pathString = new string(path);
							if (!pathString.EndsWith("/"))
								pathString += "/";
							i++;

							ServerDirectory sd = new ServerDirectory( this, pathString, branch);
							sd.SetDescription(descString);
							sd.SetReadPermission(isRead);
							sd.SetWritePermission(isWrite);
							list.Add( sd);
						}
						firstTime = false;
						
						for (int j=0; j<numFiles; j++)
						{
							int i2 = i;
							while (data[i] != 0) i++;
							int len = i - i2;
							char[] name = new char[len];
							for (int k=len; k>0; k--)
							{
								name[len-k] = (char)data[i-k];
							}
							string nameString = new string(name);
							i++;
							// A trailing '/' marks a directory, and each name takes its record's
							// read and write flags.
							if (nameString.EndsWith("/"))
							{
								ServerDirectory sd = new ServerDirectory(this, nameString, branch);
								sd.SetReadPermission(isRead);
								sd.SetWritePermission(isWrite);
								list.Add(sd);
							}
							else
							{
								ServerFile sf = new ServerFile(this, nameString, branch);
								sf.SetReadPermission(isRead);
								sf.SetWritePermission(isWrite);
								list.Add(sf);
							}
						}
					}
				}
				else
				{
					char[] cdata = new char[data.Length];
					for (int i=0; i<cdata.Length; i++)
					{
						cdata[i] = (char)data[i];
					}
					string str = new string(cdata);
					// Empty tokens from repeated or trailing NULs are dropped, and these nodes
					// keep default permissions and an empty description.
					string[] tokens = str.Split( new string[] { "\0"}, StringSplitOptions.RemoveEmptyEntries);
					foreach (string s in tokens)
					{
						if (s.EndsWith("/"))
						{
							list.Add( new ServerDirectory(this, s, branch));
						}
						else
						{
							list.Add( new ServerFile(this, s, branch));
						}
					}
				}
			}
			return list;
		}
	}
}
