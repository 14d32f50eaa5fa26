/*
 * Represents a server file as a branch number and a path with its branch prefix and surrounding
 * separators removed, and carries out each read, write, copy, delete and rename as a
 * ClientDataHandler request for that pair. Object reads and writes go through a MemoryStream, so
 * the whole content travels as one byte array. Errors come back as errString with a null or false
 * result, but copyFile, ReadBytes and WriteBytes catch no exceptions from the handler.
 */
using System;
using System.IO;
using System.Windows.Threading;

namespace SelreVel.IO
{
	/// <summary>
	/// This class implements a file node from the ServerFileSystem.
	/// </summary>
	/// <remarks>
	/// The Aspen specification requires paths to use '/' separators and
	/// absolute paths to begin with '/'.  ServerFile does the translation from
	/// the Aspen path format, and internally
	/// store the Aspen path.
	/// </remarks>
	internal class ServerFile : AspenNode, IAspenFile
	{
		ServerFileSystem fileSystem;
		private int branch;
		private string path;
		private bool isRead;
		private bool isWrite;
		private string description;
		
		internal ServerFile(ServerFileSystem fileSystem, string path) : base(path)
		{
			this.fileSystem = fileSystem;
			if (path == null) throw new ArgumentNullException("path");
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
			// Trim removes separators at both ends, so "G:/docs/a.txt" gives branch 1 and path
			// "docs/a.txt".
			this.path = path.Trim(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			this.isRead = true;
			this.isWrite = true;
			this.description = "";
		}

		internal ServerFile(ServerFileSystem fileSystem, string path, int branch) : base(path)
		{
			this.fileSystem = fileSystem;
			if (path == null) throw new ArgumentNullException("path");
			if (branch != 0 && branch != 1 && branch != 2)
				throw new ArgumentOutOfRangeException("branch");
			// A prefix in the path overrides the branch argument. Without one, branch 1 or 2
			// rewrites FullName as "G:/" or "S:/" followed by the path.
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
				this.FullName = "G:/" + path;
			}
			else if (branch == 2)
			{
				this.FullName = "S:/" + path;
			}
			this.branch = branch;
			this.path = path.Trim(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			this.isRead = true;
			this.isWrite = true;
			this.description = "";
		}
		 
		/// <summary>
		/// Returns the dispatcher of whichever thread reads the property, not one captured when the
		/// node was built.
		/// </summary>
		public Dispatcher Dispatcher { get { return Dispatcher.CurrentDispatcher; } }
		
		/// <summary>
		/// Copies only within this file's branch: the whole file is fetched and then written under
		/// newPath, which is sent exactly as given with no prefix stripping.
		/// </summary>
		internal IAspenFile copyFile(String newPath, out string errString)
		{
			errString = null;
			ClientDataResponse cdr = fileSystem.ClientDataHandler.ClientDataGetFile(branch, path);
			if (!cdr.Success)
			{
				errString = "Failed to get data from server " + path;
				return null;
			}
			// ToArray gives the write request a copy of the fetched bytes.
			MemoryStream ms = new MemoryStream(cdr.Data);
			cdr = fileSystem.ClientDataHandler.ClientDataWriteFile(
				branch, newPath, ms.ToArray());
			if (!cdr.Success)
			{
				errString = "Failed to write data to server " + newPath;
				return null;
			}
			return new ServerFile(fileSystem, newPath, branch);
		}
		
		/// <summary>
		/// Uses the stripped path, so a branch prefix never appears in the name.
		/// </summary>
		public override string Name { get { return Path.GetFileName(path); } }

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
				// The result is a new node; this object still refers to the old path.
				return new ServerFile( fileSystem, newPath, branch);
			}
			catch (Exception ex)
			{
				errString = ex.ToString();
				return null;
			}
		}

		#endregion

		#region IAspenFile Members

		public object ReadObject(Type type, out string errString)
		{
			object obj = null;
			errString = null;
			try
			{
				ClientDataResponse cdr = fileSystem.ClientDataHandler.ClientDataGetFile(branch, path);
				// A failed, missing or zero-length response becomes an exception, so the catch
				// below reports it like any other error and null is returned.
				if (!cdr.Success || cdr.Data == null || cdr.Data.Length == 0)
					throw new Exception("File not found or empty.");
				MemoryStream ms = new MemoryStream(cdr.Data);
				obj = DeserializeObject(ms, type);
			}
			catch (Exception ex)
			{
				errString = ex.ToString();
			}
			return obj;
		}

		public bool WriteObject(object obj, out string errString)
		{
			// Serializing into memory first means nothing is sent to the server if serialization
			// throws.
			MemoryStream ms = new MemoryStream();
			errString = null;
			try
			{
				SerializeObject(ms, obj);
				ClientDataResponse cdr = fileSystem.ClientDataHandler.ClientDataWriteFile(
					branch, path, ms.ToArray());
				if (!cdr.Success)
				{
					errString = "Failed to write file to server " + path;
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
		
		public byte[] ReadBytes()
		{
			ClientDataResponse cdr = fileSystem.ClientDataHandler.ClientDataGetFile(branch, path);
			// An empty file reads as null, the same as a failed request, and no error text is
			// produced.
			if (!cdr.Success || cdr.Data == null || cdr.Data.Length == 0)
				return null;
			return cdr.Data;
		}

		public bool WriteBytes(byte[] data, out string errString)
		{
			errString = null;
			// The bytes are sent as they are, with no serialization step as in WriteObject.
			ClientDataResponse cdr = fileSystem.ClientDataHandler.ClientDataWriteFile(
				branch, path, data);
			if (!cdr.Success)
			{
				errString = "Failed to write file to server " + path;
				return false;
			}
			return true;
		}

		#endregion
	}
}
