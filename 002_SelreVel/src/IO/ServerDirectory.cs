/*
 * Represents a server directory as a branch number (0 user, 1 global, 2 subscription) plus a path
 * with its prefix and leading separators removed, and that pair is what each ClientDataHandler
 * request receives. Listing goes back through the owning ServerFileSystem, which turns the reply
 * into new nodes. Permissions default to allowed and the description to empty, and the parser
 * changes them later through the Set methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace SelreVel.IO
{
	/// <summary>
	/// This class implements a directory node from the ServerFileSystem.
	/// </summary>
	/// <remarks>
	/// The Aspen specification requires paths to use '/' separators and
	/// absolute paths to begin with '/'.
	/// ServerDirectory does the translation from
	/// the Aspen path format, and internally
	/// store the Aspen path.
	/// </remarks>
	internal class ServerDirectory : AspenNode, IAspenDirectory
	{
		ServerFileSystem fileSystem;
		int branch;
		private string path;
		private bool isRead;
		private bool isWrite;
		private string description;
		
		internal ServerDirectory(ServerFileSystem fileSystem, string path) : base(path)
		{
			this.fileSystem = fileSystem;
			if (path == null) throw new ArgumentNullException("path");
			// With no "G:" or "S:" prefix the branch field keeps its default of 0, the user
			// branch. FullName keeps whatever the base constructor was given.
			if (path.StartsWith("G:"))
			{
				path = path.Substring("G:".Length);
				branch = 1;
			}
			else if (path.StartsWith("S:"))
			{
				path = path.Substring("S:".Length);
				branch = 2;
			}
			// Only leading separators are removed, so a directory keeps its trailing '/'; for
			// example, "G:/docs/" gives branch 1 and path "docs/".
			this.path = path.TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			this.isRead = true;
			this.isWrite = true;
			this.description = "";
		}

		internal ServerDirectory(ServerFileSystem fileSystem, string path, int branch) : base(path)
		{
			this.fileSystem = fileSystem;
			if (path == null) throw new ArgumentNullException("path");
			if (branch != 0 && branch != 1 && branch != 2)
				throw new ArgumentOutOfRangeException("branch");
			// A prefix in the path overrides the branch argument.
			if (path.StartsWith("G:"))
			{
				path = path.Substring("G:".Length);
				branch = 1;
			}
			else if (path.StartsWith("S:"))
			{
				path = path.Substring("S:".Length);
				branch = 2;
			}
			else if (branch == 1)
			{
				// Without a prefix, branch 1 or 2 rewrites FullName to the prefixed form: "docs/"
				// with branch 1 gives FullName "G:/docs/", while the stored path stays "docs/".
				this.FullName = "G:/" + path;
			}
			else if (branch == 2)
			{
				this.FullName = "S:/" + path;
			}
			this.branch = branch;
			this.path = path.TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			this.isRead = true;
			this.isWrite = true;
			this.description = "";
		}
		 
		public override bool IsDirectory { get { return true; } }
		public override string Name 
		{
			get 
			{
				// The three branch roots get fixed display names instead of a name derived from
				// the path.
				if (FullName.Equals("/"))
					return "User";
				if (FullName.Equals("G:/"))
					return "Global";
				if (FullName.Equals("S:/"))
					return "Subscription";
				return GetDirectoryName(path);
			}
		}

		public override bool IsReadPermission { get { return isRead; } }
		public override bool IsWritePermission { get { return isWrite; } }
		public override string Description { get { return description; } }

		internal void SetReadPermission(bool value)
		{
			isRead = value;
		}
		internal void SetWritePermission(bool value)
		{
			isWrite = value;
		}
		internal void SetDescription(string value)
		{
			description = value;
		}

		#region IAspenNode Members

		public override bool Delete(out string errString)
		{
			errString = null;
			try
			{
				ClientDataResponse cdr = fileSystem.ClientDataHandler.ClientDataDelete(branch, path);
				if (!cdr.Success)
				{
					errString = "Failed to remove " + path;
					return false;
				}
			}
			catch (Exception ex)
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
				ClientDataResponse cdr = fileSystem.ClientDataHandler.ClientDataRename(branch, path, newPath);
				if (!cdr.Success)
				{
					errString = "Failed to rename " + path + " to " + newPath;
					return null;
				}
				// The server rename leaves this object unchanged; the result is a new node in the
				// same branch.
				return new ServerDirectory(fileSystem, newPath, branch);
			}
			catch (Exception ex)
			{
				errString = ex.ToString();
				return null;
			}
		}

		#endregion

		#region IAspenDirectory Members

		public List<IAspenNode> GetFileSystemEntries(out string errString)
		{
			List<IAspenNode> list = new List<IAspenNode>();
			errString = null;
			try
			{
				ServerFilePath fp = new ServerFilePath(FullName);
				// The branch stored in this node is sent together with the path parsed from
				// FullName, and the listing covers one level only.
				int branch = this.branch;
				ClientDataResponse cdr = fileSystem.ClientDataHandler.ClientDataDir(
					branch, fp.Path, false);
				if (!cdr.Success)
				{
					errString = "Failed to get dir listing from server for path " + path;
					// On failure an empty list is returned, not null.
					return list;
				}
				list = fileSystem.ParseDirResponse(branch, cdr.Data);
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
