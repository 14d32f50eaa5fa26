using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Nap;
using Nap.Store;
using SelreVel.Tests;
using Xunit;

namespace Nap.Tests
{
    [DataContract]
    public class Login
    {
        [DataMember] public string User;
        [DataMember] public int Port;
    }

    public class PreferencesTests
    {
        /// <summary>
        /// Writes text, a number, bytes and a serialized object into node and reads them back.
        /// </summary>
        static void KeepAndReadBack(IPreferencesNode node)
        {
            node["Name"] = "abc";
            node["Count"] = 5;
            node["Blob"] = new byte[] { 1, 2, 3 };
            node["Login"] = new Login { User = "u1", Port = 7000 };

            Assert.Equal("abc", node.GetString("Name", null));
            Assert.Equal(5, node.GetInt32("Count", -1));
            Assert.Equal(new byte[] { 1, 2, 3 }, node.GetByteArray("Blob", null));
            var login = (Login)node.GetSerializedObject("Login", typeof(Login), null);
            Assert.Equal("u1", login.User);
            Assert.Equal(7000, login.Port);
            Assert.Equal(new[] { "Blob", "Count", "Login", "Name" }, node.Keys);

            // A missing key or one that does not parse gives the default.
            Assert.Equal("d", node.GetString("Missing", "d"));
            Assert.Equal(9, node.GetInt32("Name", 9));

            Assert.True(node.RemovePreference("Name"));
            Assert.Null(node.GetString("Name", null));
        }

        [Fact]
        public void BeltaLiaStoreKeepsPreferencesOnTheServer()
        {
            var handler = new MemoryClientDataHandler();
            PreferencesFactory.initBeltaLiaPreferencesNode(handler);
            IPreferencesNode node = PreferencesFactory.GetProjectNode("proj");
            Assert.Equal("/proj", node.AbsolutePath);
            KeepAndReadBack(node);
            // Text goes to the user branch as UTF-16LE.
            Assert.Equal(Encoding.Unicode.GetBytes("5"), handler.Files["0:cfg/Count"]);
        }

        [Fact]
        public void RegistryStoreKeepsPreferences()
        {
            IPreferencesNode node = PreferencesFactory.GetUserRootNode(RegistryStore.Instance).GetNodeForPath("t" + Guid.NewGuid().ToString("N"));
            try
            {
                KeepAndReadBack(node);
            }
            finally
            {
                node.RemoveNode();
            }
        }

        [Fact]
        public void WindowsFileSystemStoreKeepsPreferencesUnderTheConfigDirectory()
        {
            string home = Path.Combine(Path.GetTempPath(), "nap-" + Guid.NewGuid().ToString("N"));
            try
            {
                PreferencesFactory.SetCfgDir(home);
                IPreferencesNode node = PreferencesFactory.GetUserRootNode(WindowsFileSystemStore.Instance).GetNodeForPath("proj/sub");
                Assert.Equal(Path.Combine(home, "Cfg", "proj", "sub"), node.PathName);
                KeepAndReadBack(node);
                Assert.Equal("5", File.ReadAllText(Path.Combine(node.PathName, "Count")));
            }
            finally
            {
                PreferencesFactory.SetCfgDir(null);
                Directory.Delete(home, true);
            }
        }

        [Fact]
        public void IsolatedStorageStoreKeepsPreferences()
        {
            IPreferencesNode root = PreferencesFactory.GetUserRootNode(ISUserStore.Instance);
            IPreferencesNode node = root.GetNodeForPath("t" + Guid.NewGuid().ToString("N") + "/sub");
            try
            {
                KeepAndReadBack(node);
                Assert.Throws<NotSupportedException>(() => PreferencesFactory.GetSystemRootNode(ISUserStore.Instance));
            }
            finally
            {
                node.Parent.RemoveNode();
            }
        }
    }
}
