namespace SelreVel.IO
{
    using System;

    /// <summary>
    /// Defines an object that can store a named file system entry with the ability to read and
    /// write to the entry.
    /// </summary>
    public interface IAspenFile : IAspenNode
    {
        /// <summary>
        /// Reads from the file into a new object of a specified type.
        /// </summary>
        /// <param name="type">Type of object to read.</param>
        /// <param name="errString">Returns an error message if the read failed</param>
        /// <returns>A new instance of <paramref name="type" />.</returns>
        object ReadObject(Type type, out String errString);

        /// <summary>
        /// Writes an object to the <see cref="IAspenFile" />.
        /// </summary>
        /// <param name="obj">Object to write.</param>
        /// <param name="errString">Returns an error message if the write failed</param>
        /// <returns>True if successful; otherwise false.</returns>
        Boolean WriteObject(object obj, out String errString);    

        /// <summary>
        /// Reads raw file data from the file, without deserializing it.
        /// </summary>
        /// <returns>File data if the read was successful; otherwise null.</returns>
        Byte[] ReadBytes();

        /// <summary>
        /// Writes raw data to the file.
        /// </summary>
        /// <param name="data">File data to write to the file.</param>
        /// <param name="errString">Returns an error message if the write failed</param>
        /// <returns>True if successful; otherwise false.</returns>
        Boolean WriteBytes(Byte[] data, out String errString);
    }
}
