/*
 * Stores preferences as plain files: each node is a directory, and each preference is a file named
 * by its key inside that directory. System nodes live under the common application data folder and
 * user nodes under the roaming application data folder, each followed by a fixed subfolder path
 * ending in Cfg. The user root can be redirected to a home directory named by the CfgDir.txt
 * preference of the original user root. Because constructors read the static appUserRootDirectory,
 * a redirect affects only nodes built after it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Policy;
using log4net;
using MethodBase = System.Reflection.MethodBase;

namespace Nap
{
    internal class WindowsFilePreferencesNode : AbstractPreferencesNode
    {
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly DirectoryInfo fileSystemRepresentative;

        /// <summary>
        /// Key whose file in the original user root holds the path of the redirected home
        /// directory.
        /// </summary>
        public const string HOME_DIR_NODE_NAME = "CfgDir.txt";

        private static readonly string appSystemRootDirectory;
        /// <summary>
        /// Not readonly, because ResetWindowsFileUserRootNode and RestoreDefaultNodes rewrite it,
        /// and user node constructors read its current value.
        /// </summary>
        private static string appUserRootDirectory;

        private static readonly string companyName;
        private static readonly string cfgDirName;
        private static readonly string appSpecificCfgDirectoryName;
        /// <summary>
        /// Default user directory, captured once in the static constructor so that
        /// RestoreDefaultNodes can return to it.
        /// </summary>
        private static readonly string origAppUserRootDirectory;


        internal static IPreferencesNode OrigFileUserRootNode       { get { return origFileUserRootNode; } }
        private static IPreferencesNode origFileUserRootNode;

        internal static IPreferencesNode WindowsFileSystemRootNode  { get { return fileSystemRootNode; } }

        internal static IPreferencesNode WindowsFileUserRootNode
        {
          get 
          { 
            // Stays null until first read, since the static constructor sets only the original and
            // system roots. The first read applies CfgDir.txt, or falls back to the original root
            // when that key is absent.
            if (fileUserRootNode == null)
            {
              ResetWindowsFileUserRootNode(origFileUserRootNode.GetString(HOME_DIR_NODE_NAME, null));
            }
            return fileUserRootNode; 
          } 
        }

        private static IPreferencesNode fileSystemRootNode;
        private static IPreferencesNode fileUserRootNode;

        /// <summary>
        /// Order matters here. Both directory strings must be set before the root nodes are built,
        /// because the constructor reads them, and origAppUserRootDirectory is copied before any
        /// redirect. A roaming folder C:\Roam gives C:\Roam, then the company folder, then \Cfg.
        /// </summary>
        static WindowsFilePreferencesNode()
        {
            companyName           = "TelveNix";
            cfgDirName            = "Cfg";
            appSpecificCfgDirectoryName
              = companyName + Path.DirectorySeparatorChar + cfgDirName;
            appSystemRootDirectory 
              = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) 
                  + Path.DirectorySeparatorChar + appSpecificCfgDirectoryName;
            appUserRootDirectory 
              = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                  + Path.DirectorySeparatorChar + appSpecificCfgDirectoryName;
            origAppUserRootDirectory = appUserRootDirectory;

            origFileUserRootNode = new WindowsFilePreferencesNode(null, string.Empty, false);
            fileSystemRootNode = new WindowsFilePreferencesNode(null, string.Empty, true);
        }

        /// <summary>
        /// A homeDir of D:\Home sets the user directory to D:\Home\Cfg and builds a new user root
        /// there. Null, empty, or values starting with '!' or '#' restore the defaults. The
        /// directory is assigned before the constructor runs because the constructor reads it, and
        /// a failure logs a warning and restores both defaults. Child nodes obtained from an
        /// earlier root keep their own directories.
        /// </summary>
        internal static void ResetWindowsFileUserRootNode(string homeDir)
        {

          // Use homeDir unless it is empty or marks a default value
          if ((homeDir != null) && (homeDir.Length > 0) && 
            ! homeDir.StartsWith("!") && ! homeDir.StartsWith("#"))
          {
            try
            {
              appUserRootDirectory = homeDir + Path.DirectorySeparatorChar + cfgDirName;
              fileUserRootNode = new WindowsFilePreferencesNode(null, string.Empty, false);
            }
            catch (Exception e)
            {
              log.Warn("Can't use config dir <" + homeDir + "> " + e.Message);
              RestoreDefaultNodes();
            }
          }
          else
          {
            RestoreDefaultNodes();
          }

          // Reached on every path, so the log shows the directory finally in use.
          log.Info("Config directory is: " + appUserRootDirectory);

        }

        internal static void RestoreDefaultNodes()
        {
          fileUserRootNode = origFileUserRootNode;
          appUserRootDirectory = origAppUserRootDirectory;
        }

        /// <summary>
        /// Reports the node's real directory path on disk instead of the slash-separated preference
        /// path.
        /// </summary>
        public override string PathName
        {
            get { return fileSystemRepresentative.FullName; }
        }

        //------------------------------------ constructor ----------------

        internal WindowsFilePreferencesNode(AbstractPreferencesNode parent, string name, bool isSystemNode) : base(parent, name, isSystemNode)
        {
            try
            {
              if (isSystemNode)
              {
                fileSystemRepresentative 
                  = Directory.CreateDirectory(appSystemRootDirectory 
                  + absolutePath.Replace('/', Path.DirectorySeparatorChar));
                rootPath = appSystemRootDirectory;
              }
              else
              {
                fileSystemRepresentative 
                  = Directory.CreateDirectory(appUserRootDirectory 
                  + absolutePath.Replace('/', Path.DirectorySeparatorChar));
                rootPath = appUserRootDirectory;
              }
            }
            catch (Exception e)
            {
                throw new PreferencesStorageException("Exception raised while creating FileUserPreferencesNode", e);
            }
        }

        //--------------------------- abstract pattern implementation -----------

        protected override IPreferencesNode StorageGetChildNodeForPath(string childNodeName)
        {
            // Children inherit the system or user flag, and their directories appear on disk as
            // soon as they are requested.
            return new WindowsFilePreferencesNode(this, childNodeName, isSystemNode);
        }

        /// <summary>
        /// Nothing to flush, because every write closes its file before returning.
        /// </summary>
        protected override void StorageSynchronize()
        { }

        protected override byte[] StorageGetBinary(string key)
        {
            FileInfo fi = new FileInfo(fileSystemRepresentative.FullName + Path.DirectorySeparatorChar + key);
            // A missing key file yields null rather than an exception.
            if (!fi.Exists)
            {
                return null;
            }

            BinaryReader br = new BinaryReader(fi.OpenRead());
            byte[] byteArray = new byte[fi.Length];
            // The whole file is read into a buffer sized from its length, in one Read call.
            br.Read(byteArray, 0, (int) fi.Length);
            br.Close();
            return byteArray;
        }

        protected override object StorageGetSerializedObject(string key, Type type)
        {
            FileInfo fi = new FileInfo(fileSystemRepresentative.FullName + Path.DirectorySeparatorChar + key);
            if (!fi.Exists)
            {
                return null;
            }

            using (Stream s = fi.OpenRead())
            {
              return DeserializeObject(s, key, type);
            }
        }

        protected override string StorageGetText(string key)
        {
            FileInfo fi = new FileInfo(fileSystemRepresentative.FullName + Path.DirectorySeparatorChar + key);
            if (!fi.Exists)
            {
                return null;
            }

            // Reads the file that StoragePutText wrote as UTF-8 through CreateText.
            StreamReader sw = new StreamReader(fi.OpenRead());
            string text = sw.ReadToEnd();
            sw.Close();
            return text;
        }

        /// <summary>
        /// Keys are the names of the files in the node's directory. Subdirectories, which are child
        /// nodes, are not listed, while the CfgDir.txt file in the original user root does appear
        /// as a key.
        /// </summary>
        protected override string[] StorageKeys()
        {
            FileInfo[] fileInfoList = fileSystemRepresentative.GetFiles();
            string[] keys = new string[fileInfoList.Length];
            for (int i = 0; i < keys.Length; ++i)
            {
                keys[i] = fileInfoList[i].Name;
            }
            return keys;
        }

        protected override void StoragePutBinary(string key, byte[] val)
        {
            FileInfo fi = new FileInfo(fileSystemRepresentative.FullName + Path.DirectorySeparatorChar + key);
            // FileMode.Create replaces any existing file, so a rewrite leaves no old trailing
            // bytes.
            BinaryWriter bw = new BinaryWriter(fi.Open(FileMode.Create));
            bw.Write(val);
            bw.Close();
        }

        protected override void StoragePutSerializableObject(string key, object val)
        {
            FileInfo fi = new FileInfo(fileSystemRepresentative.FullName + Path.DirectorySeparatorChar + key);
            using (Stream s = fi.Open(FileMode.Create))
            {
                SerializeObject(s, key, val);
            }
        }

        protected override void StoragePutText(string key, string val)
        {
            FileInfo fi = new FileInfo(fileSystemRepresentative.FullName + Path.DirectorySeparatorChar + key);
            // CreateText also overwrites an existing file.
            StreamWriter sw = fi.CreateText();
            sw.Write(val);
            sw.Close();
        }

        /// <summary>
        /// Deletes only files, so child node directories and their preferences survive.
        /// </summary>
        protected override void StorageRemoveAllPreferencesFromNode()
        {
            FileInfo[] fileInfoList = fileSystemRepresentative.GetFiles();
            for (int i = 0; i < fileInfoList.Length; ++i)
            {
                fileInfoList[i].Delete();
            }
        }

        protected override void StorageRemoveNode()
        {
            // Deletes the node's directory recursively, removing all descendant nodes and their
            // preferences with it.
            fileSystemRepresentative.Delete(true);
        }

        protected override bool StorageRemovePreferenceFromNode(string key)
        {
            // Returns false without change when no file exists for the key, and true after
            // deleting the file.
            FileInfo fi = new FileInfo(fileSystemRepresentative.FullName + Path.DirectorySeparatorChar + key);
            if (!fi.Exists)
            {
                return false;
            }
            fi.Delete();
            return true;
        }
    }
}
