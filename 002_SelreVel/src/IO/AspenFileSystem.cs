/*
 * Lets subclasses of this abstract file system report Changed, Created, Deleted and Renamed
 * notifications using the standard FileSystemWatcher argument types. RaiseEvent and
 * RaiseRenameEvent build the arguments from full paths, while the protected On methods forward
 * arguments that are already built. Every raise checks for subscribers first, so firing with
 * nobody listening does nothing.
 */
using System.IO;

namespace SelreVel.IO
{
    ///<summary>
    /// Aspen Remote File System for server communication
    ///</summary>
    internal abstract partial class AspenFileSystem : IAspenFileSystem
    {
		///<summary>
		/// If FilyPath relative to server folder is given, return the full path, else return as is
		///</summary>
        public virtual string ExpandPath(string path)
        {
            // The base version returns the input unchanged; only an override resolves anything.
            return path;
        }


        public event FileSystemEventHandler Changed;

        public event FileSystemEventHandler Created;

        public event FileSystemEventHandler Deleted;

        public event RenamedEventHandler Renamed;
        
        internal void RaiseEvent ( WatcherChangeTypes changeType, string path )
        {
            // Only Created, Deleted and Changed map to an event; Renamed or combined flags give
            // null, so nothing is raised for them here.
            FileSystemEventHandler handler = ChangeTypeToHandler ( changeType );
            if ( handler != null && path != null )
            {
                // The path is split in two: for "data\logs\a.txt" the directory argument is
                // "data\logs" and the name is "a.txt", its last non-empty segment.
                handler ( this, new FileSystemEventArgs ( changeType, Path.GetDirectoryName ( path ), AspenNode.GetDirectoryName ( path ) ) );
            }
        }

        internal void RaiseRenameEvent ( WatcherChangeTypes changeType, string path, string oldPath )
        {
            // Unlike RaiseEvent, changeType is passed through without being matched to a handler;
            // only a null path or no subscribers stops the event.
            if ( Renamed != null && path != null )
            {
                // The new directory, the new name and the old name are passed, in the order RenamedEventArgs
                // expects.
                Renamed ( this, new RenamedEventArgs ( changeType, Path.GetDirectoryName ( path ), AspenNode.GetDirectoryName ( path ), AspenNode.GetDirectoryName ( oldPath ) ) );
            }
        }

        
        protected void OnChanged ( FileSystemEventArgs e )
        {
            if ( Changed != null )
                Changed ( this, e );
        }

        protected void OnCreated ( FileSystemEventArgs e )
        {
            if ( Created != null )
                Created ( this, e );
        }

        protected void OnDeleted ( FileSystemEventArgs e )
        {
            if ( Deleted != null )
                Deleted ( this, e );
        }

        protected void OnRenamed ( RenamedEventArgs e )
        {
            if ( Renamed != null )
                Renamed ( this, e );
        }
        
        private FileSystemEventHandler ChangeTypeToHandler ( WatcherChangeTypes changeType )
        {
            switch ( changeType )
            {
                case WatcherChangeTypes.Created:
                    return Created;

                case WatcherChangeTypes.Deleted:
                    return Deleted;

                case WatcherChangeTypes.Changed:
                    return Changed;

                default:
                    return null;
            }
        }
    }
}
