/*
 * Stores preference values as files through an IClientDataHandler, one file per key at pathPrefix
 * + key. Text is kept as UTF-16 little-endian bytes and objects as DataContractSerializer output.
 * The prefix depends only on whether the node was built as a system node ("cfg/") or not
 * ("data/"). So every node of one kind reads and writes the same directory, and removing any such
 * node deletes that directory. Handler failures are logged and turned into null or false rather
 * than thrown.
 */
using System.Reflection;
using SelreVel.IO;
using SelreVel.Logging;

namespace Nap;

using System;
using System.Collections.Generic;
using System.IO;

internal class BeltaLiaPreferencesNode : AbstractPreferencesNode
{
    private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private static IPreferencesNode fileSystemRootNode = null;
    private static IPreferencesNode fileUserRootNode = null;

    private string pathPrefix;
    private IClientDataHandler clientDataHandler;

    internal static void initBeltaLiaPreferencesNode(IClientDataHandler clientDataHandler)
    {
        // The root returned as the system root is built with isSystemNode false and so uses
        // "data/"; the user root uses "cfg/". Both stay null until this runs, and calling it again
        // replaces both roots.
        fileSystemRootNode = new BeltaLiaPreferencesNode(null, string.Empty, false, clientDataHandler);
        fileUserRootNode = new BeltaLiaPreferencesNode(null, string.Empty, true, clientDataHandler);
    }

    internal BeltaLiaPreferencesNode(AbstractPreferencesNode parent, string name, bool isSystemNode, IClientDataHandler clientDataHandler)
        : base(parent, name, isSystemNode)
    {
        this.clientDataHandler = clientDataHandler;

        if (isSystemNode)
        {
            pathPrefix = "cfg/";
        }
        else
        {
            pathPrefix = "data/";
        }
    }
    
    internal static IPreferencesNode BeltaLiaUserRootNode
    {
        get
        {
            return fileUserRootNode;
        }
    }

    internal static IPreferencesNode BeltaLiaSystemRootNode
    {
        get
        {
            return fileSystemRootNode;
        }
    }

    /// <summary>
    /// Writes each UTF-16 code unit low byte first, e.g. "A" (0x0041) becomes {0x41, 0x00}. Null or
    /// empty text gives null, so an empty string is written as null data.
    /// </summary>
    private static byte[] UnicodeToBytes(string val)
    {
        if (val == null || val.Length == 0)
        {
            return null;
        }
        char[] chars = val.ToCharArray();
        byte[] data = new byte[chars.Length * 2];
        int index = 0;
        for(int i = 0;i<chars.Length;i++)
        {
            data[index++] = (byte)chars[i];
            data[index++] = (byte)(chars[i] >> 8);
        }
        return data;
    }

    /// <summary>
    /// The inverse of UnicodeToBytes: each byte pair, low then high, becomes one char, so the data
    /// is expected to have an even length. Fewer than two bytes returns null, which callers read as
    /// a missing key.
    /// </summary>
    private static string BytesToUnicode(byte[] data)
    {
        if (data == null || data.Length < 2)
        {
            return null;
        }
        char[] chars = new char[data.Length / 2];
        int index = 0;
        int pos = 0;
        while(pos < data.Length)
        {
            chars[index] = (char)data[pos++];
            chars[index++] |= (char)(data[pos++] << 8);
        }
        return new string(chars);
    }

    protected override string StorageGetText(string key) 
    {
        try
        {
            String path = pathPrefix + key;
            ClientDataResponse response = clientDataHandler.ClientDataGetFile(0, path);
            // A failed response is only logged; its Data is still decoded, and null data comes
            // back as null.
            if (!response.Success)
            {
                log.Error("Failed to get text from " + path);
            }
            return BytesToUnicode(response.Data);
        }
        catch (Exception e)
        {
            log.Error(e, e);
            return null;
        }
    }

    protected override byte[] StorageGetBinary(string key) 
    {
        try 
        {
            string path = pathPrefix + key;
            ClientDataResponse response = clientDataHandler.ClientDataGetFile(0, path);
            if (!response.Success)
            {
                log.Error("Failed to get binary from " + path);
            }
            return response.Data;
        }
        catch (Exception e)
        {
            log.Error(e, e);
            return null;
        }
    }

    /// <summary>
    /// Empty or missing data means absent, so the caller's default is used.
    /// </summary>
    protected override Object StorageGetSerializedObject(string key, Type type)
    {
        Byte[] bytes = StorageGetBinary(key);
        if (bytes == null || bytes.Length==0)
        {
            return null;
        }

        using (Stream stream = new MemoryStream(bytes))
        {
            return DeserializeObject(stream, key, type);
        }
    }

    protected override void StoragePutText(string key, string val)
    {
        try 
        {
            String path = pathPrefix + key;
            byte[] bytes = UnicodeToBytes(val);
            ClientDataResponse response = clientDataHandler.ClientDataWriteFile(0, path, bytes);
            if (!response.Success)
            {
                log.Error("Failed to put text from " + path);
            }
        }
        catch (Exception e)
        {
            log.Error(e, e);
        }
    }

    protected override void StoragePutBinary(string key, byte[] val)
    {
        try
        {
            String path = pathPrefix + key;
            ClientDataResponse response = clientDataHandler.ClientDataWriteFile(0, path, val);
            if (!response.Success)
            {
                log.Error("Failed to put binary from " + path);
            }
        }
        catch (Exception e)
        {
            log.Error(e, e);
        }
    }

    protected override void StoragePutSerializableObject(string key, Object val)
    {
        using (Stream stream = new MemoryStream())
        {
            SerializeObject(stream, key, val);
            // Only the bytes written are stored, so the object reads back.
            StoragePutBinary(key, ((MemoryStream)stream).ToArray());
        }
    }

    /// <summary>
    /// Children inherit the kind and the handler, so they share the parent's prefix.
    /// </summary>
    protected override IPreferencesNode StorageGetChildNodeForPath(string childNodeName) 
    {
        return new BeltaLiaPreferencesNode(this, childNodeName, isSystemNode, clientDataHandler);
    }

    protected override void StorageSynchronize() 
    {
        // EMPTY	
    }

    protected override string[] StorageKeys() 
    {
        try
        {
            // Only the prefix directory itself is listed, not its subdirectories.
            bool recursive = false;
            String path = pathPrefix;
            ClientDataResponse response = clientDataHandler.ClientDataDir(0, path, recursive);
            if (!response.Success)
            {
                log.Error("Failed to get directory from " + path);
                return null;
            }
            else
            {
                // The listing is a run of zero-terminated names, one byte per character widened to
                // char, e.g. 'a','b',0,'c',0 gives ["ab","c"]. Each name must end with a zero
                // byte.
                List<string> keys = new List<string>();
                int offset = 0;
                while(offset < response.Data.Length)
                {
                    int offsetEnd = offset;
                    while(response.Data[offsetEnd] != 0)
                    {
                        offsetEnd++;
                    }
                    char[] tmp = new char[offsetEnd - offset];
                    for(int i=offset;i<offsetEnd;i++)
                    {
                        tmp[i-offset] = (char)response.Data[i];
                    }
                    string key = new string(tmp);
                    keys.Add(key);
                    offset = offsetEnd + 1;
                }
                return keys.ToArray();
            }
        }
        catch (Exception e)
        {
            log.Error(e, e);
            return null;
        }
    }

    /// <summary>
    /// Deletes the whole prefix directory. StorageRemoveAllPreferencesFromNode reuses this, so
    /// clearing a node's preferences deletes the same directory.
    /// </summary>
    protected override void StorageRemoveNode()
    {
        try
        {
            String path = pathPrefix;
            ClientDataResponse response = clientDataHandler.ClientDataDelete(0, path);
            if (!response.Success)
            {
                log.Error("Failed to delete " + path);
            }
        }
        catch (Exception e)
        {
            log.Error(e, e);
        }    
    }

    protected override void StorageRemoveAllPreferencesFromNode()
    {
        StorageRemoveNode();
    }

    /// <summary>
    /// Returns false both when the handler reports failure and when it throws.
    /// </summary>
    protected override bool StorageRemovePreferenceFromNode(string key)
    {
        try
        {
            String path = pathPrefix + key;
            ClientDataResponse response = clientDataHandler.ClientDataDelete(0, path);
            if (!response.Success)
            {
                log.Error("Failed to delete " + path);
                return false;
            }
        }
        catch (Exception e)
        {
            log.Error(e, e);
            return false;
        }
        return true;
    }
}
