namespace SelreVel.IO
{
    /// <summary>
    /// Represents the method that will handle events raised by <see cref="IAspenFile"/>
    /// implementers that provide file system change notifications.
    /// </summary>
    public delegate void FileEventHandler(object sender, FileEventArgs e);
}
