using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelreVel.IO;

namespace SelreVel.Tests
{
    /// <summary>
    /// Client data kept in memory per branch, answering like the server: a listing is the
    /// NUL-separated names one level under the path, folders ending in "/".
    /// </summary>
    public class MemoryClientDataHandler : IClientDataHandler
    {
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly List<string> Calls = new List<string>();
        public bool FailWrites;

        static string Key(int branch, string path) { return branch + ":" + path.TrimStart('/'); }

        public ClientDataResponse ClientDataWriteFile(int branch, string path, byte[] data)
        {
            Calls.Add("write " + Key(branch, path));
            if (FailWrites) return new ClientDataResponse(false);
            Files[Key(branch, path)] = data;
            return new ClientDataResponse(true);
        }

        public ClientDataResponse ClientDataGetFile(int branch, string path)
        {
            byte[] data;
            return Files.TryGetValue(Key(branch, path), out data) ? new ClientDataResponse(data) : new ClientDataResponse(false);
        }

        public ClientDataResponse ClientDataGetFileInfo(int branch, string path)
        {
            string key = Key(branch, path);
            byte[] data;
            if (Files.TryGetValue(key, out data)) return new ClientDataResponse(true, false, 0, 0, data.Length);
            bool dir = Files.Keys.Any(k => k.StartsWith(key.TrimEnd('/') + "/"));
            return new ClientDataResponse(dir, dir, 0, 0, 0);
        }

        public ClientDataResponse ClientDataDelete(int branch, string path)
        {
            Calls.Add("delete " + Key(branch, path));
            return new ClientDataResponse(Files.Remove(Key(branch, path)));
        }

        public ClientDataResponse ClientDataRename(int branch, string sourcePath, string destPath)
        {
            byte[] data;
            if (!Files.TryGetValue(Key(branch, sourcePath), out data)) return new ClientDataResponse(false);
            Files.Remove(Key(branch, sourcePath));
            Files[Key(branch, destPath)] = data;
            return new ClientDataResponse(true);
        }

        public ClientDataResponse ClientDataDir(int branch, string path, bool recursive)
        {
            Calls.Add("dir " + Key(branch, path));
            string prefix = Key(branch, path).TrimEnd('/');
            prefix = prefix.EndsWith(":") ? prefix : prefix + "/";
            var names = new SortedSet<string>();
            foreach (string k in Files.Keys.Where(k => k.StartsWith(prefix)))
            {
                string rest = k.Substring(prefix.Length);
                int slash = rest.IndexOf('/');
                names.Add(slash < 0 ? rest : rest.Substring(0, slash + 1));
            }
            return new ClientDataResponse(Encoding.ASCII.GetBytes(string.Concat(names.Select(n => n + "\0"))));
        }

        public ClientDataResponse ClientDataCreateDir(int branch, string path)
        {
            throw new NotSupportedException();
        }
    }
}
