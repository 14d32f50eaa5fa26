namespace SelreVel.IO
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Defines the basic behavior of a directory that can reference a logical grouping of
    /// file system entries.  This includes simple children such as <see cref="IAspenFile"/>
    /// objects, and other grouping such as <see cref="IAspenDirectory"/> objects.
    /// </summary>
    public interface IAspenDirectory : IAspenNode
    {
        /// <summary>
        /// Returns a list of <see cref="IAspenNode" /> objects representing the file system entries
        /// (files and directories) in the current directory.
        /// </summary>
        /// <param name="errString">Returns an error message if the listing failed</param>
        /// <returns>A list of file system entries (files and directories) in the current directory; otherwise null.</returns>
        List<IAspenNode> GetFileSystemEntries(out String errString);
    }
}
