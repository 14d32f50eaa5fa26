/*
 * Adapts an IsolatedStorageFile to the AspenFileSystem contract and hands out
 * IsolatedStorageDirectory and IsolatedStorageFileNode objects that share the same store. Failures
 * come back through errString instead of being thrown. Nodes only wrap a path, so creating one
 * does not touch the store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;

namespace SelreVel.IO
{
	/// <summary>
	/// This class implements a file system which wraps IsolatedStorageFile.
	/// </summary>
	/// <remarks>
	/// The Aspen specification requires paths to use '/' separators and
	/// absolute paths to begin with '/'.  IsolatedStorage file paths
	/// may use a system defined separator, so IsolatedStorageFileSystem,
	/// IsolatedStorageDirectory, and IsolatedStorageFileNode do
	/// the translation to and from the Aspen path format, and internally
	/// store the Aspen path.
	/// </remarks>
	internal class IsolatedStorageFileSystem : AspenFileSystem
	{
		private IsolatedStorageFile store;
		
		public const string PathSeparator = "/";
		
		public IsolatedStorageFileSystem( IsolatedStorageFile store)
		{
			// A null store is rejected here because every operation below uses it without
			// checking.
			if (store == null) throw new ArgumentNullException();
			this.store = store;
		}
		
		#region IAspenFileSystem Members

		public override IAspenFile CopyFile(IAspenFile sourceFile, string destFilePath, out string errString)
		{
			errString = null;
			try
			{
				using (IsolatedStorageFileStream fsfOld = new IsolatedStorageFileStream(
					sourceFile.FullName, FileMode.Open, store))
				{
					// FileMode.Create replaces any existing destination. The source is looked up
					// by its FullName in this store, and its whole content is read as text and
					// written back.
					using (IsolatedStorageFileStream fsfNew = new IsolatedStorageFileStream(
						destFilePath, FileMode.Create, store))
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
			}
			catch (Exception ex)
			{
				errString = ex.ToString();
				return null;
			}

			// Only wraps the destination path in a node, because the data was already written
			// above.
			return CreateFile(destFilePath, out errString);
		}

		public override IAspenDirectory CreateDirectory(string path, out string errString)
		{
			errString = null;
			try
			{
				store.CreateDirectory(path);
			}
			catch(Exception ex)
			{
				errString = ex.ToString();
				return null;
			}
			return new IsolatedStorageDirectory(path, store);

		}

		/// <summary>
		/// No storage call is made here; the file comes into being when WriteObject opens it with
		/// CreateFile.
		/// </summary>
		public override IAspenFile CreateFile(string path, out string errString)
		{
			errString = null;
			return new IsolatedStorageFileNode(path, store);
		}

		public override bool DirectoryExists(string path)
		{
			// The extension method returns false for a null path, and otherwise true when
			// GetDirectoryNames matches at least one name.
			return store.DirectoryExists(path);
		}

		public override bool FileExists(string path)
		{
			return store.FileExists(path);
		}

		public override List<IAspenNode> GetDirectoryListing(string path, bool recursive, out string errString)
		{
			errString = null;
			// Stays null if GetFileList throws, so the caller gets null and errString rather than
			// a partial list.
			List<IAspenNode> nodes = null;
			try
			{
				nodes = GetFileList(
					store,
					path, recursive);
			}
			catch (Exception ex)
			{
				errString = ex.ToString();
			}
			return nodes;
		}

		public override AspenFileInfo GetFileInfo(string path, out string errString)
		{
			errString = null;
			AspenFileInfo afi = null;
			try
			{
				if ( store.FileExists( path))
				{
					// The length is always reported as 0, since no size is read from the store.
					afi = new AspenFileInfo( true /* exists */,
											false /* isDirectory */,
											0 /* length */ );
				}
				else if ( store.DirectoryExists( path))
				{
					afi = new AspenFileInfo( true /* exists */,
											true /* isDirectory */,
											0 /* length */ ); ;
				}
				else
				{
					afi = new AspenFileInfo( false /* exists */,
											false /* isDirectory */,
											0 /* length */ );
				}
			}
			catch (Exception ex)
			{
				errString = ex.ToString();
				// Any exception is reported as a missing, non-directory entry, with the error text
				// in errString.
				afi = new AspenFileInfo( false /* exists */,
										false /* isDirectory */,
										0 /* length */ );
			}
			return afi;
		}

		#endregion
		
		public static List<IAspenNode> GetFileList(
			IsolatedStorageFile store,
			string path, 
			bool recursive)
		{
			List<IAspenNode> files = new List<IAspenNode>();
			// A null path lists the store root with the pattern "*".
			if (path == null) path = "";
			string search = path + "*";
			foreach (string d in store.GetDirectoryNames( search))
			{
				files.Add( new IsolatedStorageDirectory(
					path + d + PathSeparator, store));
				if (recursive)
				{
					var dirFiles = GetFileList( 
						store,
						path + d + PathSeparator,
						true);
					files.AddRange( dirFiles);
				}
			}
			foreach (string f in store.GetFileNames( search))
			{
				files.Add( new IsolatedStorageFileNode( 
					path + f,
					store));
			}
			return files;
		}
	}
}
