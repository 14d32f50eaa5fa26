using System;
using System.Collections.Generic;
using System.IO;

namespace SelreVel.IO
{
	/// <summary>
	/// This class implements a directory node from the LocalFileSystem.
	/// </summary>
	/// <remarks>
	/// The Aspen specification requires paths to use '/' separators and
	/// absolute paths to begin with '/'.  .NET file paths
	/// may use a system defined separator, so LocalDirectory and LocalFile do
	/// the translation to and from the Aspen path format, and internally
	/// store the Aspen path.
	/// </remarks>
	internal class LocalDirectory : AspenNode
		, IAspenDirectory
	{
		/// <summary>
		/// Built from FullName on first use of DirectoryInfo and then reused.
		/// </summary>
		private DirectoryInfo dirInfo;
		
		internal LocalDirectory(string path) : base(path)
		{
		}
		
		protected DirectoryInfo DirectoryInfo
		{
			get
			{ 
				if (dirInfo == null)
					dirInfo = new DirectoryInfo(FullName);
				return dirInfo;
			}
		}

		public override bool IsReadPermission { get { return true; } }
		public override bool IsWritePermission { get { return true; } }
		public override string Description { get { return ""; } }
		public override bool IsDirectory { get { return true; } }
		public override string Extension { get { return DirectoryInfo.Extension; } }
		public override string Name { get { return DirectoryInfo.Name; } }
		
		#region IAspenNode Members

		/// <summary>
		/// Recursive delete: all contents are removed along with the directory.
		/// </summary>
		public override bool Delete(out string errString)
		{
			errString = null;
			try
			{
				Directory.Delete(FullName, true);
			}
			catch(Exception ex)
			{
				errString = ex.ToString();
				return false;
			}
			return true;
		}

		public override IAspenNode Rename(string newPath, out string errString)
		{
			errString = null;
			try
			{
				// Directory.Move fails if newPath already exists. This node keeps the old path;
				// only the returned node carries the new one.
				Directory.Move(FullName, newPath);
			}
			catch (Exception ex)
			{
				errString = ex.ToString();
				return null;
			}
			return new LocalDirectory( newPath);
		}

		#endregion

		#region IAspenDirectory Members

		/// <summary>
		/// On failure, the entries gathered so far are still returned, with errString set.
		/// </summary>
		public List<IAspenNode> GetFileSystemEntries(out string errString)
		{
			errString = null;
			List<IAspenNode> list = new List<IAspenNode>();
			try
			{
				DirectoryInfo dirInfo = new DirectoryInfo( FullName);
				foreach (var info in dirInfo.GetFileSystemInfos())
				{
					if ((info.Attributes & FileAttributes.Directory) != 0)
						list.Add( new LocalDirectory( info.FullName));
					else
						list.Add( new LocalFile( info.FullName));
				}
			}
			catch (Exception ex)
			{
				errString = ex.ToString();
			}
			return list;
		}

		#endregion
	}
}
