/*
 * Declares requests for client data on a numbered branch: write, read, get info, delete, rename,
 * list and create directories. Each one returns a ClientDataResponse.
 */
namespace SelreVel.IO
{
    public interface IClientDataHandler
    {
        ClientDataResponse ClientDataWriteFile(int branch, string path, byte[] data);
        ClientDataResponse ClientDataGetFile(int branch, string path);
        ClientDataResponse ClientDataGetFileInfo(int branch, string path);
        ClientDataResponse ClientDataDelete(int branch, string path);
        /// <summary>
        /// Only rename takes two paths, a source and a destination.
        /// </summary>
        ClientDataResponse ClientDataRename(int branch, string sourcePath, string destPath);
        ClientDataResponse ClientDataDir(int branch, string path, bool recursive);
        ClientDataResponse ClientDataCreateDir(int branch, string path);
    }//IClientDataHandler

}
