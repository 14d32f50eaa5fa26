using System;
using System.IO;

namespace SelreVel.IO
{
	/// <summary>
	/// This class implements a File node from the LocalFileSystem.
	/// </summary>
	/// <remarks>
	/// The Aspen specification requires paths to use '/' separators and
	/// absolute paths to begin with '/'.  .NET file paths
	/// may use a system defined separator, so LocalDirectory and LocalFile do
	/// the translation to and from the Aspen path format, and internally
	/// store the Aspen path.
	/// </remarks>
	internal class LocalFile : AspenNode
		, IAspenFile
	{
		/// <summary>
		/// Built from FullName on first use of FileInfo and then reused.
		/// </summary>
		private FileInfo fileInfo;
		
		internal LocalFile(string path) : base(path)
		{
		}
		
		protected FileInfo FileInfo
		{
			get
			{ 
				if (fileInfo == null)
					fileInfo = new FileInfo(FullName);
				return fileInfo;
			}
		}

		public override bool IsReadPermission { get { return true; } }
		public override bool IsWritePermission { get { return true; } }
		
		public override string Description { get { return ""; } }
		
		/// <summary>
		/// Includes the leading dot, e.g. ".txt"; it is empty for a name without one.
		/// </summary>
		public override string Extension { get { return FileInfo.Extension; } }

		public override string Name { get { return FileInfo.Name; } }

		#region IAspenNode Members

		public override bool Delete(out string errString)
		{
			errString = null;
			try
			{
				// File.Delete does not throw when the file is missing but its folder exists, so
				// that case still returns true.
				File.Delete( FullName);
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
				// File.Move fails if newPath already exists. This node still points at the old
				// path, so callers must use the returned node.
				File.Move( FullName, newPath);
			}
			catch (Exception ex)
			{
				errString = ex.ToString();
				return null;
			}
			return new LocalFile( newPath);
		}

		#endregion

		#region IAspenFile Members

		/// <summary>
		/// Returns null with errString set when the file is missing or cannot be deserialized.
		/// </summary>
		public object ReadObject(Type type, out string errString)
		{
			errString = null;
			object obj = null;
			try
			{
				using (Stream s = File.OpenRead(FullName))
				{
					obj = DeserializeObject(s, type);
				}
			}
			catch (Exception ex)
			{
				errString = ex.ToString();
			}
			return obj;
		}

		public bool WriteObject(object obj, out string errString)
		{
			errString = null;
			try
			{
				// File.Create truncates an existing file before serialization starts, so a failure
				// part-way leaves it partly written.
				using (Stream s = File.Create(FullName))
				{
					SerializeObject(s, obj);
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
			return null;
		}

		public bool WriteBytes(byte[] data, out string errString)
		{
			errString = null;
			return false;
		}

		#endregion
	}
}
