/*
 * Declares a file system abstraction: change notifications, directory listings, file info, path
 * expansion, copying, creating and existence checks. Methods that can fail return their error text
 * through an out errString parameter.
 */
namespace SelreVel.IO
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public interface IAspenFileSystem
    {
        /// <summary>
        /// These use the System.IO delegate types, so subscribers receive FileSystemEventArgs, or
        /// RenamedEventArgs for renames.
        /// </summary>
        event FileSystemEventHandler Changed;
        event FileSystemEventHandler Created;
        event FileSystemEventHandler Deleted;
        event RenamedEventHandler Renamed;
     
        List<IAspenNode> GetDirectoryListing(String path, Boolean recursive, out String errString);
        AspenFileInfo GetFileInfo(String path, out String errString);
        String ExpandPath(String path);
        IAspenFile CopyFile(IAspenFile sourceFile, String destFilePath, out String errString);
        IAspenDirectory CreateDirectory(String path, out String errString);
        IAspenFile CreateFile(String path, out String errString);
        Boolean DirectoryExists(String path);
        Boolean FileExists(String path);
    }
}
