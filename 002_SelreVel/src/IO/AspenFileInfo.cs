namespace SelreVel.IO
{
    ///<summary>
    /// Wraps basic file system data passed between the server and remote client
    ///</summary>
    public class AspenFileInfo
    {
        ///<summary>
        /// Create intance given the serialized server response
        ///</summary>
        public AspenFileInfo ( ClientDataResponse response )
        {
            // These fields are meaningful only for responses built with the file-status
            // constructor.
            Exists = response.Exists;
            IsDirectory = response.IsDirectory;
            // Length is taken directly from FileSize, as the server reports it.
            Length = response.FileSize;
        }

        ///<summary>
        /// Create instance given explicit support data
        ///</summary>
        public AspenFileInfo(bool exists, bool isDirectory, long length)
        {
            Exists = exists;
            IsDirectory = isDirectory;
            Length = length;
        }


        ///<summary>
        /// Check if file or directory exists
        ///</summary>
        public bool Exists { get; private set; }

        ///<summary>
        /// Check if server node is a directory
        ///</summary>
        public bool IsDirectory { get; private set; }

        ///<summary>
        /// Length of file, 0 if node is a directory
        ///</summary>
        public long Length { get; private set; }
    }
}
