using System.Collections.Generic;

namespace SelreVel.IO
{
    ///<summary>
    /// The IAspenFileSystem operations each concrete file system (local, isolated storage,
    /// server) supplies.
    ///</summary>
    internal abstract partial class AspenFileSystem
    {
        public abstract List<IAspenNode> GetDirectoryListing(string path, bool recursive, out string errString);
        public abstract AspenFileInfo GetFileInfo(string path, out string errString);
        public abstract IAspenFile CopyFile(IAspenFile sourceFile, string destFilePath, out string errString);
        public abstract IAspenDirectory CreateDirectory(string path, out string errString);
        public abstract IAspenFile CreateFile(string path, out string errString);
        public abstract bool DirectoryExists(string path);
        public abstract bool FileExists(string path);
    }
}
