using System;
using System.IO;
using System.Linq;
using System.Text;
using SelreVel.IO;

namespace SelreVel.Formulas.Tests
{
    /// <summary>
    /// Client data kept in a local folder, one subfolder per branch, answering as the server does:
    /// a write makes its folders, a listing is the NUL-separated names one level under the path,
    /// folders ending in "/".
    /// </summary>
    public class FolderClientDataHandler : IClientDataHandler
    {
        readonly string root;

        public FolderClientDataHandler(string root) { this.root = root; }

        public string Full(int branch, string path) { return Path.Combine(root, branch.ToString(), path.Trim('/')); }

        public ClientDataResponse ClientDataWriteFile(int branch, string path, byte[] data)
        {
            string f = Full(branch, path);
            Directory.CreateDirectory(Path.GetDirectoryName(f));
            File.WriteAllBytes(f, data);
            return new ClientDataResponse(true);
        }

        public ClientDataResponse ClientDataGetFile(int branch, string path)
        {
            string f = Full(branch, path);
            return File.Exists(f) ? new ClientDataResponse(File.ReadAllBytes(f)) : new ClientDataResponse(false);
        }

        public ClientDataResponse ClientDataGetFileInfo(int branch, string path)
        {
            string f = Full(branch, path);
            bool file = File.Exists(f), dir = Directory.Exists(f);
            return new ClientDataResponse(file || dir, dir, 0, 0, file ? new FileInfo(f).Length : 0);
        }

        public ClientDataResponse ClientDataDelete(int branch, string path)
        {
            string f = Full(branch, path);
            if (!File.Exists(f)) return new ClientDataResponse(false);
            File.Delete(f);
            return new ClientDataResponse(true);
        }

        public ClientDataResponse ClientDataDir(int branch, string path, bool recursive)
        {
            var names = Directory.GetFileSystemEntries(Full(branch, path)).OrderBy(e => e)
                .Select(e => Path.GetFileName(e) + (Directory.Exists(e) ? "/" : ""));
            return new ClientDataResponse(Encoding.ASCII.GetBytes(string.Concat(names.Select(n => n + "\0"))));
        }

        public ClientDataResponse ClientDataRename(int branch, string sourcePath, string destPath) { throw new NotSupportedException(); }

        public ClientDataResponse ClientDataCreateDir(int branch, string path) { throw new NotSupportedException(); }
    }
}
