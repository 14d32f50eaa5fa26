namespace SelreVel.IO
{
    using System;

    /// <summary>
    /// Defines the basic behavior of a file system entry (either directory or file). This interface
    /// must be implemented for files or any other type of object within an <see cref="IAspenFileSystem" />
    /// implementation.
    /// </summary>
    public interface IAspenNode
    {	
        /// <summary>
        /// True if this entry is a directory, false otherwise.
        /// </summary>
        Boolean IsDirectory { get; }
        
        /// <summary>
        /// True if we have read permission for the entry, false otherwise. 
        /// </summary>
        Boolean IsReadPermission { get; }

        /// <summary>
        /// True if we have write permission for the entry, false otherwise.  
        /// </summary>
        Boolean IsWritePermission { get; }
        
        /// <summary>
        /// The extension of this entry, dot-prefixed, or an empty string if
        /// the entry has no extension.  This string will be all upper-case.
        /// </summary>
        String Extension { get; }

        /// <summary>
        /// The friendly, localized description for this file system entry.
        /// This string will be all upper-case.
        /// </summary>
        String FullName { get; }
 
        /// <summary>
        /// Gets the name of the file or the directory.
        /// </summary>
         String Name { get; }
        
        /// <summary>
        /// The friendly, localized version of <see cref="Name" />.
        /// </summary>
        String Description { get; }

        /// <summary>
        /// Deletes the entry, sending it to the recycling bin.
        /// </summary>
        /// <param name="errString">Result code, may be null.</param>
        /// <returns>True if successful, false otherwise.</returns>
        Boolean Delete(out String errString);
		
		/// <summary>
        /// Renames the entry. 
        /// </summary>
        /// <param name="newPath">New path for the entry.</param>
        /// <param name="errString">Result code.</param>
        /// <returns>New entry with the updated name, or null on failure.</returns>
        IAspenNode Rename(String newPath, out String errString);		
	}
}
