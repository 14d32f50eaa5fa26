using System;
using System.Collections.Generic;
using System.IO;

namespace SelreVel.IO
{
	/// <summary>
	/// This class implements a file system which wraps the .NET System.IO classes.
	/// </summary>
	/// <remarks>
	/// The Aspen specification requires paths to use '/' separators and
	/// absolute paths to begin with '/'.  .NET file paths
	/// may use a system defined separator, so LocalDirectory and LocalFile do
	/// the translation to and from the Aspen path format, and internally
	/// store the Aspen path.
	/// </remarks>
	internal class LocalFileSystem : AspenFileSystem
	{
		public override IAspenFile CopyFile(IAspenFile sourceFile, string destFilePath, out string errString)
		{
			errString = null;
			try
			{
				// The overwrite flag is not passed, so an existing destination makes the copy
				// fail.
				File.Copy(sourceFile.FullName, destFilePath);
			}
			catch (Exception ex)
			{
				errString = ex.ToString();
				return null;
			}
			// CreateFile only wraps the path, so errString stays null after a successful copy.
			return CreateFile(destFilePath, out errString);
		}

		public override IAspenDirectory CreateDirectory(string path, out string errString)
		{
			errString = null;
			try
			{
				// Also creates missing parent folders, and succeeds if the folder already exists.
				Directory.CreateDirectory(path);
			}
			catch (Exception ex)
			{
				errString = ex.ToString();
				return null;
			}
			return new LocalDirectory(path);
		}

		public override IAspenFile CreateFile(string path, out string errString)
		{
			errString = null;
			return new LocalFile(path);
		}

		public override bool DirectoryExists(string path)
		{
			return Directory.Exists(path);
		}

		public override bool FileExists(string path)
		{
			return File.Exists(path);
		}

		public override List<IAspenNode> GetDirectoryListing(string path,
			bool recursive, out string errString)
		{
			errString = null;
			var nodes = new List<IAspenNode>();
			try
			{
				var dirInfo = new DirectoryInfo(path);
				foreach (var info in dirInfo.GetFileSystemInfos())
				{
					if ((info.Attributes & FileAttributes.Directory) != 0)
					{
						nodes.Add(new LocalDirectory(info.FullName));
						if (recursive)
						{
							var dirs = GetDirectoryListing(info.FullName, true, out errString);
							if (errString != null)
							{
								// If any nested listing fails, the whole result is discarded; an
								// empty list is returned with that failure's errString.
								nodes.Clear();
								return nodes;
							}
							nodes.AddRange(dirs);
						}
					}
					else
						nodes.Add(new LocalFile(info.FullName));
				}
			}
			catch (Exception ex)
			{
				// A failure at this level keeps the nodes gathered so far.
				errString = ex.ToString();
			}
			return nodes;
		}

		/// <summary>
		/// Length is filled in only for files; directories and missing paths report 0. An exception
		/// yields a not-existing entry, never null.
		/// </summary>
		public override AspenFileInfo GetFileInfo(string path, out string errString)
		{
			AspenFileInfo afi = null;
			errString = null;
			try
			{
				// Files are checked first; a directory path fails File.Exists and falls through.
				if ( File.Exists(path))
				{
					var fileInfo = new FileInfo(path);
					afi = new AspenFileInfo( fileInfo.Exists,
											false /* isDirectory */,
											fileInfo.Length);
				}
				else if (Directory.Exists(path))
				{
					var dirInfo = new DirectoryInfo(path);
					afi = new AspenFileInfo( dirInfo.Exists,
											true /* isDirectory */, 0);
				}
				else
				{
					afi = new AspenFileInfo( false /* exists */,
											false /* isDirectory */, 0);
				}
			}
			catch (Exception ex)
			{
				errString = ex.ToString();
				afi = new AspenFileInfo( false /* exists */,
										false /* isDirectory */, 0);
			}
			return afi;
		}
	}
}
