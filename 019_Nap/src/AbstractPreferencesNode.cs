/*
 * Implements a tree of named preference nodes whose key/value data lives in a store reached only
 * through the abstract Storage* methods that a subclass supplies. Each node records its parent,
 * the shared root and a slash-separated absolute path, and keeps its loaded children in a
 * case-insensitive dictionary. GetNodeForPath walks that dictionary and asks the store to build
 * any missing child. Typed getters read text through the private GetString and parse it, while the
 * indexer picks text, binary or DataContractSerializer storage by the value's runtime type. After
 * RemoveNode, many members of the removed nodes throw InvalidOperationException, and handlers
 * registered on the three events hear about added and removed children and changed keys.
 */
using System.Reflection;
using SelreVel.Logging;
using Nap.Event;

namespace Nap;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

/// <summary>
/// Node is a part of a tree structure.
/// </summary>
public abstract class AbstractPreferencesNode : IPreferencesNode
{
    /// <summary>
    /// Used both to build absolutePath and to split the paths given to GetNodeForPath and
    /// NodeExists; a path that starts with it is resolved from the root, not from this node.
    /// </summary>
    protected const string PathSeparator = "/";
    protected const char PathSeparatorChar = '/';
    /// <summary>
    /// parent is null only for a root. root is the node itself for a root and is copied from the
    /// parent otherwise, so every node in one tree shares a single root.
    /// </summary>
    protected readonly AbstractPreferencesNode parent;
    protected readonly AbstractPreferencesNode root;
    protected string rootPath;
    protected readonly bool isSystemNode;
    protected readonly string name;
    protected readonly string absolutePath;
    /// <summary>
    /// Holds only the children already loaded into memory, keyed case-insensitively under the
    /// current culture, so "Fonts" and "fonts" name the same child. NodeExists looks only here and
    /// never at the store.
    /// </summary>
    protected readonly IDictionary<string, IPreferencesNode> children;
    /// <summary>
    /// Set by RemoveSubtree. From then on the guarded members throw InvalidOperationException, and
    /// nothing in this class clears it again.
    /// </summary>
    private bool hasBeenRemoved;

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Callers treat a null return from the three getters as an absent key and answer with the
    /// caller's default.
    /// </summary>
    protected abstract string StorageGetText(string key);
    protected abstract byte[] StorageGetBinary(string key);
    protected abstract object StorageGetSerializedObject(string key, Type type);
    protected abstract void StoragePutText(string key, string val);
    protected abstract void StoragePutBinary(string key, byte[] val);
    protected abstract void StoragePutSerializableObject(string key, object val);
    protected abstract void StorageRemoveAllPreferencesFromNode();
    protected abstract IPreferencesNode StorageGetChildNodeForPath(string childNodeName);
    protected abstract void StorageSynchronize();
    protected abstract void StorageRemoveNode();
    protected abstract string[] StorageKeys();
    protected abstract bool StorageRemovePreferenceFromNode(string key);

    // Preference change and node change events.
    private ChildNodeEventHandler childNodeAdded = null;
    private ChildNodeEventHandler childNodeRemoved = null;
    private PreferenceChangeEventHandler preferenceChanged = null;

    /// <summary>
    /// A root (null parent) must have the empty name, and every other node a non-empty name. A
    /// child of the root gets "/" + name, e.g. "/app", and deeper nodes add a separator, e.g.
    /// "/app/ui".
    /// </summary>
    protected AbstractPreferencesNode(AbstractPreferencesNode parent, string name, bool isSystemNode)
    {
        if (name == null)
        {
            throw new ArgumentNullException("name", "Argument name cannot be null");
        }

        if (parent == null)
        {
            // root
            if (!name.Equals(String.Empty))
            {
                throw new ArgumentException(
                    "Root node has to have empty string as its name.",
                    "name"
                );
            }
            root = this;
            absolutePath = PathSeparator;
        }
        else
        {
            // non-root
            if (name.Equals(String.Empty))
            {
                throw new ArgumentException(
                    "Non-root node cannot have an empty string as its name.",
                    "name"
                );
            }

            root = parent.root;
            if (parent == root)
            {
                absolutePath = parent.absolutePath + name;
            }
            else
            {
                absolutePath = parent.absolutePath + PathSeparator + name;
            }

            // The new node registers itself in its parent before this constructor finishes, so the
            // parent must already be fully built. An existing child with an equal name, ignoring
            // case, is replaced.
            parent.children[name] = this;
        }

        this.isSystemNode = isSystemNode;
        // Assigned after the parent registration, which touches only the parent's dictionary and
        // not this one.
        children = new Dictionary<string, IPreferencesNode>(StringComparer.CurrentCultureIgnoreCase);
        this.parent = parent;
        this.name = name;
    }

    string IPreferencesNode.AbsolutePath
    {
        get
        {
            return absolutePath;
        }
    }


    /// <summary>
    /// Lists only the loaded children, copied and sorted ordinal ignoring case; Children below
    /// returns the nodes in dictionary order instead.
    /// </summary>
    string[] IPreferencesNode.ChildrenNames
    {
        get
        {
            if (hasBeenRemoved)
            {
                throw new System.InvalidOperationException("This node has been removed.");
            }

            List<string> list = new List<string>(children.Keys);
            list.Sort(StringComparer.OrdinalIgnoreCase);
            return list.ToArray();
        }
    }

    IPreferencesNode[] IPreferencesNode.Children
    {
        get
        {
            if (hasBeenRemoved)
            {
                throw new System.InvalidOperationException("This node has been removed.");
            }

            var preferencesNodes = children.Values;
            IPreferencesNode[] result = new IPreferencesNode[preferencesNodes.Count];
            preferencesNodes.CopyTo(result, 0);
            return result;
        }
    }

    /// <summary>
    /// Storage failures are wrapped in PreferencesStorageException. The node and its children stay
    /// in the tree.
    /// </summary>
    void IPreferencesNode.RemoveAllPreferences()
    {
        if (hasBeenRemoved)
        {
            throw new System.InvalidOperationException("This node has been removed.");
        }
        try
        {
            StorageRemoveAllPreferencesFromNode(); 
        }
        catch (Exception e)
        {
            throw new PreferencesStorageException("Exception raised while removing all preferences from node: " + name, e);
        }
       
    }

    IPreferencesNode IPreferencesNode.Root
    {
        get
        {
            return root;
        }
    }

    public string RootPath
    {
        get
        {
            return rootPath;
        }
    }

    bool IPreferencesNode.IsSystemNode
    {
        get
        {
            return isSystemNode;
        }
    }

    /// <summary>
    /// Splits pathName on '/' and picks where the walk starts. A leading empty segment marks an
    /// absolute path: it switches the start to the root and is then dropped, while any later empty
    /// segment raises ArgumentException. For example "/a/b" gives the root and ["a","b"], "a/b"
    /// gives this node and ["a","b"], and "a//b" or "a/" throw.
    /// </summary>
    private AbstractPreferencesNode splitPathAndReturnStartingNode(string pathName, out IList names)
    {
        AbstractPreferencesNode startNode = this;
        names = new List<string>(pathName.Split(PathSeparatorChar));
          
        int namesCount = names.Count;
        for(int i = 0; i < namesCount; i++) 
        {
            if(((string)names[i]).Equals(String.Empty))
            {
                if(i == 0)
                {
                    // startNode must be the root node
                    startNode = root;
                }
                else
                {
                    throw new ArgumentException("pathName contains consecutive slashes: " + pathName, "pathName");
                }
            }

        }
        
        // strip out the first empty string, caused when the path starts with '/'
        // it acts as a marker.
        if(((string)names[0]).Equals(String.Empty))
        {
            names.RemoveAt(0);
        }
        
        return startNode;      
    }

    IPreferencesNode IPreferencesNode.GetNodeForPath(string pathName)
    {
        if (hasBeenRemoved)
        {
            throw new System.InvalidOperationException("This node has been removed.");
        }
        
        // Argument errors pass through, while anything else from the walk or the store becomes
        // PreferencesStorageException. An empty pathName leaves no names, so this node itself is
        // returned.
        try
        {
            IList names;
            AbstractPreferencesNode startNode = splitPathAndReturnStartingNode(pathName,out names);
            return GetNodeRecursive(startNode, names);
        }
        catch(ArgumentException e)
        {
            throw e;
        }
        catch (Exception e)
        {
            throw new PreferencesStorageException("Exception raised while trying to create node for: " + pathName, e);
        }
    }
    
    /// <summary>
    /// Consumes names front to back and removes each one from the shared list as it descends, so
    /// the caller's list is empty afterwards. Each step recurses on the child, and the last call,
    /// with no names left, returns itself, so the result is the deepest node.
    /// </summary>
    private AbstractPreferencesNode GetNodeRecursive(AbstractPreferencesNode startingNode, IList names)
    {
        if (names.Count > 0)
        {
            string childNodeName = (string)names[0];
            AbstractPreferencesNode node = null;

            if (startingNode.children.ContainsKey(childNodeName))
            {
                node = (AbstractPreferencesNode)startingNode.children[childNodeName];
            }
           
            // A child that is not yet in memory is built by its parent's
            // StorageGetChildNodeForPath, stored under that parent, and announced through
            // ChildNodeAdded on the node this call runs on.
            if (node == null)
            {
                // This preference node not in memory, hence the storage.
                node = (AbstractPreferencesNode)startingNode.StorageGetChildNodeForPath(childNodeName);
                // For the node types shown, the child's constructor has already put itself into
                // this dictionary, so this assignment repeats that entry.
                startingNode.children[childNodeName] = node;
                ChildNodeEventArgs e = new ChildNodeEventArgs(node);
                OnChildNodeAdded(e);
            }
            
            startingNode = node;
            names.RemoveAt(0);
            return startingNode.GetNodeRecursive(startingNode, names);
        }
        else
        {
            return this;
        }
    }
                
    /// <summary>
    /// Answers from the in-memory tree only. "/" is always true and "" reports whether this node is
    /// still live; both are checked before the removed test. Other paths are split as in
    /// GetNodeForPath and walked without loading anything, so a child that exists in storage but
    /// has not been loaded reports false.
    /// </summary>
    bool IPreferencesNode.NodeExists(string pathName)
    {
        if (pathName.Equals("/"))
        {
            return true;
        }
        else if (pathName.Equals(string.Empty))
        {
            return (!hasBeenRemoved);
        }
        if (hasBeenRemoved)
        {
            throw new System.InvalidOperationException("This node has been removed.");
        }

        IList names;
        AbstractPreferencesNode startNode = splitPathAndReturnStartingNode(pathName, out names);
        bool found = true;
        
        foreach(string name in names)
        {
            AbstractPreferencesNode child = null;
            if (startNode.children.ContainsKey(name))
            {
                child = (AbstractPreferencesNode)startNode.children[name];
            }
            if (child == null)
            {
                found = false;
                break;
            }
            startNode = child;
        }

        return found;
    }

    void IPreferencesNode.SynchronizeWithStore()
    {
        try
        {
            SynchronizeRecursive();
        }
        catch (Exception e)
        {
            throw new PreferencesStorageException("Exception raised while synchronizing with the backing storage", e);
        }
    }

    /// <summary>
    /// Works in post-order: every descendant is synchronized before this node's own
    /// StorageSynchronize. A removed node anywhere stops the walk with an exception that
    /// SynchronizeWithStore wraps.
    /// </summary>
    private void SynchronizeRecursive()
    {
        if (hasBeenRemoved)
        {
            throw new System.InvalidOperationException("This node has been removed.");
        }
        
        foreach (IPreferencesNode node in children.Values)
        {
            ((AbstractPreferencesNode)node).SynchronizeRecursive();
        }
        
        StorageSynchronize();
    }

    void IPreferencesNode.RemoveNode()
    {
        // The catch wraps everything, so even the root check leaves as a
        // PreferencesStorageException. The parent drops its entry only after RemoveSubtree has
        // finished, so ChildNodeRemoved handlers still find the node among the parent's children.
        try
        {
            if (root == this)
            {
                throw new System.InvalidOperationException("Cannot remove a root node.");
            }
            RemoveSubtree();
            parent.children.Remove(name);
        }
        catch (Exception e)
        {
            throw new PreferencesStorageException("Exception raised while removing node: " + name, e);
        }
    }

    /// <summary>
    /// Removes depth-first. Children delete their storage and are flagged before this node. This
    /// node then empties its children, deletes its own storage, marks itself removed and raises
    /// ChildNodeRemoved on its parent. A second call on a removed node throws.
    /// </summary>
    private void RemoveSubtree()
    {
        if (hasBeenRemoved)
        {
            throw new System.InvalidOperationException("This node has been removed.");
        }
        
        foreach (IPreferencesNode node in children.Values)
        {
            ((AbstractPreferencesNode)node).RemoveSubtree();
        }
        children.Clear();
        
        StorageRemoveNode();
        
        hasBeenRemoved = true;
        
        ChildNodeEventArgs e = new ChildNodeEventArgs(this);
        parent.OnChildNodeRemoved(e);
    }

    /// <summary>
    /// Keys come from the store and are sorted ordinal ignoring case. A null result or an exception
    /// from StorageKeys surfaces as PreferencesStorageException, since the List constructor rejects
    /// null.
    /// </summary>
    string[] IPreferencesNode.Keys
    {
        get
        {
            if (hasBeenRemoved)
            {
                throw new System.InvalidOperationException("This node has been removed.");
            }
        
            try 
            {
                List<string> keys = new List<string>(StorageKeys());
                keys.Sort(StringComparer.OrdinalIgnoreCase);
                return keys.ToArray();
            }
            catch (Exception e)
            {
                throw new PreferencesStorageException("Exception raised while getting keys under this node: " + name, e);
            }
        }
    }

    string IPreferencesNode.Name
    {
        get
        {
            return name;
        }
    }

    public virtual string PathName
    {
        get
        {
            return "";
        }
    }

    IPreferencesNode IPreferencesNode.Parent
    {
        get
        {
            return parent;
        }
    }

    /// <summary>
    /// PreferenceChanged is raised with a null value whether or not the key existed; only the
    /// returned flag tells the two cases apart.
    /// </summary>
    bool IPreferencesNode.RemovePreference(string key)
    {
        if (hasBeenRemoved)
        {
            throw new System.InvalidOperationException("This node has been removed.");
        }
        
        try 
        {
            bool result = StorageRemovePreferenceFromNode(key);
            PreferenceChangeEventArgs e = new PreferenceChangeEventArgs(key, null);
            OnPreferenceChanged(e);
            return result;
        }
        catch (Exception e)
        {
            throw new PreferencesStorageException("Exception raised while removing key: " + key + " from node: " + name, e);
        }
    }

    /// <summary>
    /// Every text-based typed getter follows this shape. It reads text through GetString and parses
    /// it with the type's Parse, where the numeric types use the current culture. It falls back to
    /// def on a missing key or on any exception, including a removed node or a null key, which are
    /// logged rather than thrown. For example, stored "True" gives true, while stored "yes" logs a
    /// FormatException and returns def.
    /// </summary>
    bool IPreferencesNode.GetBoolean(string key, bool def)
    {
        try
        {
            string sv = GetString(key);

            if (sv != null)
            {
                return bool.Parse(sv);
            }

            return def;
        }
        catch (Exception e)
        {
            log.Warn("Error getting Boolean value from storage for key: " + key + ", returning default: " + def, e);
            return def;
        }
    }

    /// <summary>
    /// Unlike the text-based getters, a removed node or a null key throws here. Only storage errors
    /// are logged, and a null result from storage also yields def.
    /// </summary>
    byte[] IPreferencesNode.GetByteArray(string key, byte[] def)
    {
        if (hasBeenRemoved)
        {
            throw new System.InvalidOperationException("This node has been removed.");
        }
        if (key == null)
        {
            throw new System.ArgumentNullException("key", "key cannot be null");
        }
        try 
        {
            byte[] val = StorageGetBinary(key);
            if (val != null)
            {
                return val;
            }
        }
        catch (Exception e)
        {
            log.Warn("Error getting byte array value from storage for key: " + key, e);
        }

        return def;
    }

    double IPreferencesNode.GetDouble(string key, double def)
    {
        try
        {
            string sv = GetString(key);

            if (sv != null)
            {
                return double.Parse(sv);
            }

            return def;
        }
        catch (Exception e)
        {
            log.Warn("Error getting Double value from storage for key: " + key + ", returning default: " + def, e);
            return def;
        }
    }

    float IPreferencesNode.GetSingle(string key, float def)
    {
        try
        {
            string sv = GetString(key);

            if (sv != null)
            {
                return float.Parse(sv);
            }

            return def;
        }
        catch (Exception e)
        {
            log.Warn("Error getting Single value from storage for key: " + key + ", returning default: " + def, e);
            return def;
        }
    }

    int IPreferencesNode.GetInt32(string key, int def)
    {
        try
        {
            string sv = GetString(key);

            if (sv != null)
            {
                return int.Parse(sv);
            }

            return def;
        }
        catch (Exception e)
        {
            log.Warn("Error getting Int32 value from storage for key: " + key + ", returning default: " + def, e);
            return def;
        }
    }

    long IPreferencesNode.GetInt64(string key, long def)
    {
        try
        {
            string sv = GetString(key);

            if (sv != null)
            {
                return long.Parse(sv);
            }

            return def;
        }
        catch (Exception e)
        {
            log.Warn("Error getting Int64 value from storage for key: " + key + ", returning default: " + def, e);
            return def;
        }
    }

    decimal IPreferencesNode.GetDecimal(string key, decimal def)
    {
        try
        {
            string sv = GetString(key);

            if (sv != null)
            {
                return decimal.Parse(sv);
            }

            return def;
        }
        catch (Exception e)
        {
            log.Warn("Error getting Decimal value from storage for key: " + key + ", returning default: " + def, e);
            return def;
        }
    }

    string IPreferencesNode.GetString(string key, string def)
    {
        try
        {
            // A null from storage, like any exception, gives def.
            string result = GetString(key);
            
            return result == null ? def : result;
        }
        catch (Exception e)
        {
            log.Warn("Error getting String value from storage for key: " + key + ", returning default: " + def, e);
            return def;
        }
    }

    /// <summary>
    /// Shared by the text-based getters, which catch and log whatever it throws.
    /// </summary>
    private string GetString(string key)
    {
        if (hasBeenRemoved)
        {
            throw new System.InvalidOperationException("This node has been removed.");
        }
        
        if (key == null)
        {
            throw new System.ArgumentNullException("key", "key cannot be null");
        }
        
        return StorageGetText(key); 
    }

    /// <summary>
    /// A removed node or a null key throws. Deserialization errors are logged with the message and
    /// any inner message, but not the exception itself, and def is returned.
    /// </summary>
    object IPreferencesNode.GetSerializedObject(string key, Type type, object def) 
    {
        
        if (hasBeenRemoved)
        {
            throw new System.InvalidOperationException("This node has been removed.");
        }
        if (key == null)
        {
            throw new System.ArgumentNullException("key", "key cannot be null");
        }
        try 
        {
            object result = StorageGetSerializedObject(key, type);
            return result == null ? def : result;
        }
        catch (Exception e)
         {
            String details = "";
            if(e.InnerException != null)
            {
                details = " : " + e.InnerException.Message;
            }
            log.Warn("Error deserializing object from storage for key: " + key + ": " + e.Message + details);
            return def;
        }
        
    }

    private bool IsXmlFile(string key)
    {
        string extension = Path.GetExtension(key);
        return extension.ToLower().IndexOf("xml") >= 0;
    }

    /// <summary>
    /// type should be the type the object was written as, since SerializeObject uses the value's
    /// runtime type; a different root contract makes ReadObject throw.
    /// </summary>
    protected object DeserializeObject(Stream streamFromKey, string key, Type type)
    {
		DataContractSerializer serializer = new DataContractSerializer(type);
        return serializer.ReadObject(streamFromKey);
	}

    protected void SerializeObject(Stream streamToKey, string key, object val)
    {
        DataContractSerializer serializer = new DataContractSerializer(val.GetType());
        serializer.WriteObject(streamToKey, val);
	}

    /// <summary>
    /// Routes by runtime type. Strings and value types are stored as their ToString text, so a
    /// double is written under the current culture, matching GetDouble's parse. Byte arrays are
    /// stored as binary, and everything else goes through StoragePutSerializableObject. A removed
    /// node, null key or null value throws. Storage failures are only logged, and PreferenceChanged
    /// fires only after a write succeeds.
    /// </summary>
    object IPreferencesNode.this[string key]
    {
        set 
        {
            if (hasBeenRemoved)
            {
                throw new System.InvalidOperationException("This node has been removed.");
            }
            if (key == null)
            {
                throw new System.ArgumentNullException("key", "key cannot be null");
            }
            if (value == null)
            {
                throw new System.ArgumentNullException("value", "value cannot be null");

            }
            try 
            {
                if (value is string || value is ValueType)
                {
                    StoragePutText(key, value.ToString());
                }
                else if (value is byte[])
                {
                    StoragePutBinary(key, (byte[]) value);
                }
                else
                {
                    StoragePutSerializableObject(key, value);
                }
                
                // Fire the preferenceEvent if the listeners exist.
                PreferenceChangeEventArgs e = new PreferenceChangeEventArgs(key, value);
                OnPreferenceChanged(e);
            }
            catch (Exception e)
            {
                log.Warn("Error setting value: " + Convert.ToString(value) + " for key: " + key, e);
            }
        }
    }

    // Preference change and node change events.
    protected virtual void OnChildNodeAdded(ChildNodeEventArgs args)
    {
        if (childNodeAdded != null)
        {
            childNodeAdded(this, args);
        }
    }

    /// <summary>
    /// The explicit event accessors keep handlers in the private fields. The virtual On* methods
    /// invoke those fields with this node as the sender.
    /// </summary>
    event ChildNodeEventHandler IPreferencesNode.ChildNodeAdded
    {
        add
        {
            childNodeAdded += value;
        }
        remove
        {
            childNodeAdded -= value;
        }
    }

    protected virtual void OnChildNodeRemoved(ChildNodeEventArgs args)
    {
        if (childNodeRemoved != null)
        {
            childNodeRemoved(this, args);
        }
    }

    event ChildNodeEventHandler IPreferencesNode.ChildNodeRemoved
    {
        add
        {
            childNodeRemoved += value;
        }
        remove
        {
            childNodeRemoved -= value;
        }
    }

    protected virtual void OnPreferenceChanged(PreferenceChangeEventArgs args)
    {
        if (preferenceChanged != null)
        {
            preferenceChanged(this, args);
        }
    }

    event PreferenceChangeEventHandler IPreferencesNode.PreferenceChanged
    {
        add
        {
            preferenceChanged += value;
        }
        remove
        {
            preferenceChanged -= value;
        }
    }
}
