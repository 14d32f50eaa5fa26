using System.IO.IsolatedStorage;

namespace SelreVel.IO
{
	/// <summary>
	/// This class is a singleton which holds the local, isolated storage and
	/// remote file systems.
	/// </summary>
	public class FileSystemManager
	{
		/// <summary>
		/// Created on first access to Instance and reused afterwards.
		/// </summary>
		private static FileSystemManager instance;
		private IAspenFileSystem isolatedStorageFileSystem;
		private readonly IAspenFileSystem localFileSystem;
		private ServerFileSystem serverFileSystem;

		private IClientDataHandler clientDataHandler;

		private FileSystemManager()
		{
			// Only the local file system is created here; the remote one stays null until
			// RemoteFileSystem is set.
			this.localFileSystem = new LocalFileSystem();
		}

		/// <summary>
		/// Returns the single instance of the FileSystemManager. Creates it if necessary.
		/// </summary>
		public static FileSystemManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new FileSystemManager();
				}
				return instance;
			}
		}
		
		/// <summary>
		/// This is the common or standard file system - the aspen file system.
		/// </summary>
		public IAspenFileSystem AspenFileSystem { get { return localFileSystem; } }

		/// <summary>
		/// Gets the isolated storage file system.
		/// </summary>
		public IAspenFileSystem IsolatedStorageFileSystem { get { return isolatedStorageFileSystem; } }
		
		/// <summary>
		/// Gets the remote (server) file system.
		/// </summary>
		public IAspenFileSystem RemoteFileSystem { get { return serverFileSystem; } 
			// A value that is not a ServerFileSystem is stored as null, so the getter then returns
			// null.
			set { serverFileSystem = value as ServerFileSystem; } }
		
		/// <summary>
		/// We are using a message interface to talk to the server.
		/// This is a handler of file system messages.
		/// </summary>
		public IClientDataHandler ClientDataHandler { get { return clientDataHandler; } 
			set { clientDataHandler = value; } }
		
		/// <summary>
		/// This is ":", not the "G:" used by ServerFileSystem.GlobalPrefix; the two are not
		/// interchangeable.
		/// </summary>
		static public string GlobalPrefix { get { return ":"; } }
		
		static public bool ServerFileStorage { get { return false; } }

		/// <summary>
		/// Each call builds a new instance; it is not stored in RemoteFileSystem.
		/// </summary>
		public static IAspenFileSystem CreateServerFileSystem( 
			IClientDataHandler clientDataHandler)
		{
			return new ServerFileSystem(
				clientDataHandler);
		}
	}
}
