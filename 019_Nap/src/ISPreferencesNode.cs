/*
 * Implements preference nodes on .NET isolated storage scoped to user, domain, assembly and
 * roaming. Text goes through StreamWriter and StreamReader, bytes are written raw, and objects go
 * through DataContractSerializer. Only a user root is created and the system root stays null;
 * every node is passed to the base as a non-system node, whatever isSystemNode says. Each node
 * opens its own store handle and prefixes key names with its directory. Reads and deletes first
 * list the files matching the full key name to decide whether the key exists.
 */
namespace Nap;

using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;

/// <summary>
/// A node kept in the user's roaming isolated storage. Each node is a directory named after its
/// path relative to the store's root, with '/' as the separator, and each key is a file in that
/// directory; the root node's keys are files at the store's root.
/// </summary>
internal class ISPreferencesNode : AbstractPreferencesNode
{
    private const char IsolatedStoragePathSeparatorChar = '/';
    private static readonly IPreferencesNode isSystemRootNode;
    private static readonly IPreferencesNode isUserRootNode;
    private const string StarWildcard = "*";

    private readonly IsolatedStorageFile isRepresentative;
    private readonly string prefix;

    /// <summary>
    /// Runs on first use of the type. A failure to open the store surfaces as a
    /// PreferencesStorageException inside a TypeInitializationException.
    /// </summary>
    static ISPreferencesNode()
    {
        try 
        {
            isSystemRootNode = null;
            isUserRootNode = new ISPreferencesNode(null, String.Empty, false);
        }
        catch (Exception e)
        {
            throw new PreferencesStorageException("Exception raised while initializing ISPreferencesNode", e);
        }
    }

    internal static IPreferencesNode ISSystemRootNode
    {
        get
        {
            return isSystemRootNode;
        }
    }

    internal static IPreferencesNode ISUserRootNode
    {
        get
        {
            return isUserRootNode;
        }
    }

    internal ISPreferencesNode(AbstractPreferencesNode parent, string name, bool isSystemNode)
        : base(parent, name, false)
    {
        try 
        {
            // Get the representative of the isolated store
            isRepresentative = IsolatedStorageFile.GetStore(
                IsolatedStorageScope.User | 
                IsolatedStorageScope.Domain |
                IsolatedStorageScope.Assembly | 
                IsolatedStorageScope.Roaming, null, null);

            // The node's directory relative to the store's root (no leading separator, which the
            // store rejects); empty for the root node, whose keys sit at the store's root.
            string isPath = absolutePath.Substring(1).Replace(PathSeparatorChar, IsolatedStoragePathSeparatorChar);
            // For example, the node at "/a/b" creates directory "a/b" and uses prefix "a/b/", so
            // key "width" lives at "a/b/width".
            if (isPath.Length > 0)
            {
                isRepresentative.CreateDirectory(isPath);
                isPath += IsolatedStoragePathSeparatorChar;
            }

            // Store the prefix
            prefix = isPath;
        }
        catch (Exception e)
        {
            throw new PreferencesStorageException("Exception raised while creating IsolatedStorageUserPreferencesNode", e);
        }
    }

    protected override IPreferencesNode StorageGetChildNodeForPath(string childNodeName)
    {
        return new ISPreferencesNode(this, childNodeName, isSystemNode);
    }

    protected override void StorageSynchronize()
    {
        // Empty
    }

    protected override byte[] StorageGetBinary(string key)
    {
        string fullKeyName = prefix + key;

        // With the full key name as the pattern, GetFileNames returns bare file names, so finding
        // key in that list shows the file exists. A missing file gives null.
        if (!isRepresentative.GetFileNames(fullKeyName).Contains(key))
        {
            return null;
        }

        // File exists, open it and read off the result.
        Stream stream = new IsolatedStorageFileStream(fullKeyName, FileMode.Open, FileAccess.Read, isRepresentative);
        BinaryReader reader = new BinaryReader(stream);
        byte[] result = new byte[stream.Length];
        reader.Read(result, 0, (int)stream.Length);
        reader.Close();
        return result;
    }

    protected override object StorageGetSerializedObject(string key, Type type)
    {
        string fullKeyName = prefix + key;

        if (!isRepresentative.GetFileNames(fullKeyName).Contains(key))
        {
            return null;
        }

        using (Stream streamFromKey = new IsolatedStorageFileStream(fullKeyName, FileMode.Open, FileAccess.Read, isRepresentative))
        {
            return DeserializeObject(streamFromKey, key, type);
        }
    }

    protected override string StorageGetText(string key)
    {
        string fullKeyName = prefix + key;

        if (!isRepresentative.GetFileNames(fullKeyName).Contains(key))
        {
            return null;
        }

        // File exists, open it and read off the result.
        Stream stream = new IsolatedStorageFileStream(fullKeyName, FileMode.Open, FileAccess.Read, isRepresentative);
        StreamReader reader = new StreamReader(stream);    
        string result = reader.ReadToEnd();
        reader.Close();
        return result;
    }

    /// <summary>
    /// Lists files only, so child node directories never appear among the keys.
    /// </summary>
    protected override string[] StorageKeys()
    {
        return isRepresentative.GetFileNames(prefix + StarWildcard);
    }

    protected override void StoragePutBinary(string key, byte[] val)
    {
        // FileMode.Create replaces any existing file for the same key.
        Stream stream = new IsolatedStorageFileStream((prefix + key), FileMode.Create, FileAccess.Write, isRepresentative);
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(val);
        writer.Close();
    }

    protected override void StoragePutSerializableObject(string key, object val)
    {
        using (Stream streamToKey = new IsolatedStorageFileStream((prefix + key), FileMode.Create, FileAccess.Write, isRepresentative))
        {
					SerializeObject(streamToKey, key, val);
        }
    }

    protected override void StoragePutText(string key, string val)
    {
        Stream stream = new IsolatedStorageFileStream((prefix + key), FileMode.Create, FileAccess.Write, isRepresentative);
        // Uses StreamWriter's default UTF-8 encoding, which the StreamReader in StorageGetText
        // reads back.
        StreamWriter writer = new StreamWriter(stream);
        writer.Write(val);
        writer.Close();
    }

    /// <summary>
    /// Deletes every file directly in the node's directory, but leaves child directories and the
    /// directory itself in place.
    /// </summary>
    protected override void StorageRemoveAllPreferencesFromNode()
    {
        string[] fileNames = isRepresentative.GetFileNames(prefix + StarWildcard);
       
        foreach(string fileName in fileNames)
        {
            isRepresentative.DeleteFile(prefix + fileName);
        }    
    }

    protected override void StorageRemoveNode()
    {
        RemoveNodeRecursive(absolutePath.Substring(1).Replace(PathSeparatorChar, IsolatedStoragePathSeparatorChar)); 
    }

    /// <summary>
    /// Empties a directory before deleting it, files first and then each subdirectory recursively,
    /// since DeleteDirectory needs an empty directory.
    /// </summary>
    private void RemoveNodeRecursive(string directoryPath)
    {
        string fullDirName = directoryPath + IsolatedStoragePathSeparatorChar;

        //delete files
        foreach (string fileName in isRepresentative.GetFileNames(fullDirName + StarWildcard))
        {
            isRepresentative.DeleteFile(fullDirName + fileName);
        }

        // delete subdirectories
        foreach (string directoryName in isRepresentative.GetDirectoryNames(fullDirName + StarWildcard))
        {
            this.RemoveNodeRecursive(fullDirName + directoryName);
        }

        // delete the directory
        isRepresentative.DeleteDirectory(directoryPath);

        // close the isolated store
        isRepresentative.Close();     
    }

    /// <summary>
    /// Returns false without touching storage when the file does not exist.
    /// </summary>
    protected override bool StorageRemovePreferenceFromNode(string key)
    {
        string fullKeyName = prefix + key;
        if (!isRepresentative.GetFileNames(fullKeyName).Contains(key))
        {
            return false;
        }

        isRepresentative.DeleteFile(fullKeyName);
        return true;
    }
}
