using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace SelreVel.IO
{
	/// <summary>
	/// This class implements a node from the IsolatedStorageFileSystem.
	/// </summary>
	/// <remarks>
	/// The Aspen specification requires paths to use '/' separators and
	/// absolute paths to begin with '/'.  IsolatedStorage file paths
	/// may use a system defined separator, so IsolatedStorageFileNode does
	/// the translation to the Aspen node format, and internally stores the
	/// Aspen node path.
	/// </remarks>
	internal class IsolatedStorageFileNode : AspenNode, IAspenFile
	{
		/// <summary>
		/// Every operation on this node is resolved against this store, so the node is only valid
		/// for the store it was created with.
		/// </summary>
		private IsolatedStorageFile store;
		
		internal IsolatedStorageFileNode(string path, IsolatedStorageFile store) :
			base(path)
		{
			this.store = store;
		}
		
		public override string Name { get { return Path.GetFileName(FullName); } }
		
		public override bool IsReadPermission { get { return true; } }
		public override bool IsWritePermission { get { return true; } }
		public override string Description { get { return ""; } }
		
		#region IAspenNode Members

		public override bool Delete(out string errString)
		{
			errString = null;
			try
			{
				store.DeleteFile( FullName);
			}
			catch(Exception ex)
			{
				errString = ex.ToString();
				return false;
			}
			return true;
		}

		/// <summary>
		/// The contents pass through a StreamReader/StreamWriter pair as text, using their default
		/// encoding. FileMode.Create replaces anything already at newPath.
		/// </summary>
		public override IAspenNode Rename(string newPath, out string errString)
		{
			errString = null;
			try
			{
				// The source is opened first, so a missing source fails before the destination is
				// created or truncated.
				using (IsolatedStorageFileStream fsfOld = new IsolatedStorageFileStream(
					FullName, FileMode.Open, store))
				{
					using (IsolatedStorageFileStream fsfNew = new IsolatedStorageFileStream(
						newPath, FileMode.Create, store))
					{
						using (StreamReader sr = new StreamReader(fsfOld))
						{
							using (StreamWriter sw = new StreamWriter(fsfNew))
							{
								sw.Write(sr.ReadToEnd());
							}
						}
					}
				}
				store.DeleteFile(FullName);
			}
			catch (Exception ex)
			{
				errString = ex.ToString();
				return null;
			}
			// The returned node shares this node's store.
			return new IsolatedStorageFileNode(newPath, store);
		}

		#endregion

		#region IAspenFile Members

		/// <summary>
		/// Returns null with errString set when the file cannot be opened or deserialized.
		/// </summary>
		public object ReadObject(Type type, out string errString)
		{
			errString = null;
			object obj = null;
			try
			{
				using (Stream s = store.OpenFile(FullName, System.IO.FileMode.Open))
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
				// The CreateFile extension below truncates an existing file and opens it with no
				// sharing.
				using (Stream s = store.CreateFile( FullName))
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
	
	/// <summary>
	/// Extension methods to assist with Isolated Storage file management.
	/// </summary>
	public static class IsolatedStorageFileExtensions
	{
		/// <summary>
		/// Creates a file in isolated storage.
		/// </summary>
		public static IsolatedStorageFileStream CreateFile( this 
			IsolatedStorageFile isf, string path)
		{
			// FileShare.None stops any other stream, including a second CreateFile on the same
			// path, from opening the file until this one is disposed.
			return new IsolatedStorageFileStream(path,
				FileMode.Create,
				FileAccess.ReadWrite,
				FileShare.None,
				isf);
		}
		
		/// <summary>
		/// Checks if a directory exists in isolated storage.
		/// </summary>
		public static bool DirectoryExists( this IsolatedStorageFile isf, string path)
		{
			if (path == null) return false;
			// GetDirectoryNames treats path as a search pattern, so a pattern counts as existing
			// if anything matches it.
			return (isf.GetDirectoryNames(path).Length > 0);
		}
		
		/// <summary>
		/// Checks if a file exists in isolated storage.
		/// </summary>
		public static bool FileExists( this IsolatedStorageFile isf, string path)
		{
			if (path == null) return false;
			return (isf.GetFileNames(path).Length > 0);
		}
		
		/// <summary>
		/// Opens a file stream from isolated storage.
		/// </summary>
		public static IsolatedStorageFileStream OpenFile( this IsolatedStorageFile isf, string path, FileMode mode)
		{
			return new IsolatedStorageFileStream( path, mode, isf);
		}
	}
}
