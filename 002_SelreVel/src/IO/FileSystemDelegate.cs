namespace SelreVel.IO
{
    /// <summary>
    /// Represents the method that will be invoked for each <see cref="IAspenFile"/>
    /// contained in a request for a listing of a file system directory.
    /// </summary>
    /// <param name="file">An <see cref="IAspenFile"/> file entry in the specified file system directory listing.</param>
    public delegate void FileSystemDelegate(IAspenFile file);
}
