using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using SelreVel.IO;
using Xunit;

namespace SelreVel.Tests
{
    public class FileSystemTests
    {
        [Fact]
        public void LocalFileSystemCreatesListsReadsWritesAndDeletes()
        {
            IAspenFileSystem fs = FileSystemManager.Instance.AspenFileSystem;
            string root = Path.Combine(Path.GetTempPath(), "selrevel-" + Guid.NewGuid().ToString("N"));
            string err;
            try
            {
                Assert.NotNull(fs.CreateDirectory(root + "/sub", out err));
                Assert.True(fs.DirectoryExists(root + "/sub"));
                IAspenFile file = fs.CreateFile(root + "/a.xml", out err);
                Assert.True(file.WriteObject("hello", out err), err);
                Assert.Equal("hello", file.ReadObject(typeof(string), out err));
                AspenFileInfo info = fs.GetFileInfo(root + "/a.xml", out err);
                Assert.True(info.Exists && !info.IsDirectory && info.Length > 0);
                Assert.Equal(new[] { "a.xml", "sub" }, fs.GetDirectoryListing(root, true, out err).Select(n => n.Name).OrderBy(n => n));

                // A copy onto an existing file fails and reports why.
                Assert.Null(fs.CopyFile(file, root + "/a.xml", out err));
                Assert.NotNull(err);
                Assert.NotNull(fs.CopyFile(file, root + "/b.xml", out err));
                Assert.True(fs.FileExists(root + "/b.xml"));

                Assert.True(file.Delete(out err));
                Assert.False(fs.FileExists(root + "/a.xml"));
                Assert.False(fs.GetFileInfo(root + "/a.xml", out err).Exists);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void IsolatedStorageFileSystemCreatesListsReadsWritesAndDeletes()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForAssembly())
            {
                string dir = "t" + Guid.NewGuid().ToString("N") + "/";
                var fs = new IsolatedStorageFileSystem(store);
                string err;
                Assert.NotNull(fs.CreateDirectory(dir + "sub", out err));
                IAspenFile file = fs.CreateFile(dir + "a.xml", out err);
                Assert.True(file.WriteObject(42, out err), err);
                Assert.Equal(42, file.ReadObject(typeof(int), out err));
                Assert.True(fs.FileExists(dir + "a.xml"));
                Assert.True(fs.GetFileInfo(dir + "sub", out err).IsDirectory);
                Assert.Equal(new[] { dir + "a.xml", dir + "sub/" }, fs.GetDirectoryListing(dir, false, out err).Select(n => n.FullName).OrderBy(n => n));
                Assert.Equal(42, fs.CopyFile(file, dir + "b.xml", out err).ReadObject(typeof(int), out err));

                Assert.True(file.Delete(out err));
                Assert.False(fs.FileExists(dir + "a.xml"));
                store.DeleteFile(dir + "b.xml");
                store.DeleteDirectory(dir + "sub");
                store.DeleteDirectory(dir);
            }
        }

        [Fact]
        public void ServerFileSystemKeepsFilesThroughTheClientDataHandler()
        {
            var handler = new MemoryClientDataHandler();
            IAspenFileSystem fs = FileSystemManager.CreateServerFileSystem(handler);
            string err;

            // A directory is made by writing and removing a probe file inside it, in its branch.
            Assert.NotNull(fs.CreateDirectory("G:/proj", out err));
            Assert.Equal(new[] { "write 1:proj/tmp.txt", "delete 1:proj/tmp.txt" }, handler.Calls);

            IAspenFile file = fs.CreateFile("G:/proj/a.xml", out err);
            Assert.True(file.WriteObject("hello", out err), err);
            Assert.True(handler.Files.ContainsKey("1:proj/a.xml"));
            Assert.Equal("hello", file.ReadObject(typeof(string), out err));
            Assert.True(fs.FileExists("G:/proj/a.xml"));
            Assert.True(fs.DirectoryExists("G:/proj"));
            Assert.False(fs.FileExists("proj/a.xml"));

            fs.CopyFile(file, "proj/b.xml", out err);
            var listing = fs.GetDirectoryListing("G:/proj/", false, out err);
            Assert.Equal(new[] { "a.xml", "b.xml" }, listing.Select(n => n.Name));

            // A global directory lists its own branch.
            var dir = (IAspenDirectory)fs.GetDirectoryListing("G:/", false, out err).Single();
            Assert.True(dir.IsDirectory);
            Assert.Equal(2, dir.GetFileSystemEntries(out err).Count);
            Assert.Equal("dir 1:proj/", handler.Calls.Last());

            Assert.True(file.Delete(out err));
            Assert.False(fs.FileExists("G:/proj/a.xml"));
            Assert.Null(file.ReadObject(typeof(string), out err));
            Assert.NotNull(err);
        }

        [Fact]
        public void ServerFileSystemReportsFailedRequests()
        {
            var handler = new MemoryClientDataHandler { FailWrites = true };
            IAspenFileSystem fs = FileSystemManager.CreateServerFileSystem(handler);
            string err;
            Assert.Null(fs.CreateDirectory("S:/x", out err));
            Assert.Equal("Failed to write tmp file to path S:/x/", err);
            Assert.False(fs.CreateFile("x/a.xml", out err).WriteObject("v", out err));
            Assert.Equal("Failed to write file to server x/a.xml", err);
            Assert.Equal("Global/maps/a.txt", fs.ExpandPath("G:/maps/a.txt"));
            Assert.Equal("User/x", fs.ExpandPath("/x/"));
        }

        [Fact]
        public void SubscriptionListingsCarryDescriptionsAndPermissions()
        {
            var fs = (ServerFileSystem)FileSystemManager.CreateServerFileSystem(new MemoryClientDataHandler());
            // Record 1: read only, with description, two entries; record 2: read+write, one entry.
            byte[] data = Encoding.ASCII.GetBytes("\u0009\u0002\u0000Desc\0pkg\0a.txt\0d/\0\u0003\u0001\u0000D2\0pkg2/\0b.txt\0");
            var list = fs.ParseDirResponse(2, data);
            Assert.Equal(new[] { "S:/pkg/", "S:/a.txt", "S:/d/", "S:/pkg2/", "S:/b.txt" }, list.Select(n => n.FullName));
            Assert.Equal("Desc", list[0].Description);
            Assert.Equal(new[] { true, false, true, true, false }, list.Select(n => n.IsDirectory));
            Assert.False(list[1].IsWritePermission);
            Assert.True(list[4].IsWritePermission && list[4].IsReadPermission);
        }
    }
}
