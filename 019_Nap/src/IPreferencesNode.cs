using System;
using System.Runtime.CompilerServices;
using Nap.Event;


namespace Nap
{
    /// <summary>
    /// One node in the preferences tree. The registry backend stores values as registry values and
    /// children as subkeys. The file backend stores values as files and children as directories.
    /// </summary>
    public interface IPreferencesNode
    {
        //-----------------------------------------
        // Properties
        //-----------------------------------------
        /// <summary>
        ///   Get full path name of (this) Node
        /// </summary>
        /// <returns> Full name of this node</returns>
        string AbsolutePath
        {
            // Node names are separated by '/', and each backend swaps that for its own separator.
            // For example, "a/b" maps to "a\b".
            get;
        }

        /// <summary>
        ///   Node children get names
        /// </summary>
        /// <returns> Children names of this node</returns>
        string[] ChildrenNames
        {
            get;
        }

        /// <summary>
        ///   Node children get
        /// </summary>
        /// <returns> Children of Nodes</returns>
        IPreferencesNode[] Children
        {
            get;
        }

        /// <summary>
        ///   Get all keys of this node
        /// </summary>
        /// <returns> All keys in this Node</returns>
        string[] Keys
        {
            get;
        }

        /// <summary>
        ///   Get name of this node, without its path
        /// </summary>
        /// <returns> Name of this node</returns>
        string Name
        {
            get;
        }

        /// <summary>
        ///   Get full path name of this node
        /// </summary>
        /// <returns> Whole path name</returns>
        string PathName
        {
            // For file-backed nodes, this is the full path of the node's directory on disk.
            get;
        }

        /// <summary>
        ///   Get parent node of this path
        /// </summary>
        /// <returns> Parent path</returns>
        IPreferencesNode Parent
        {
            get;
        }

        /// <summary>
        ///   Get root path of this node
        /// </summary>
        /// <returns> Root of path</returns>
        IPreferencesNode Root
        {
            get;
        }

        /// <summary>
        ///   Get name of the root node of this path
        /// </summary>
        /// <returns> Root path as a string</returns>
        string RootPath
        {
            // For file-backed user nodes, this is the user root directory in effect when the node
            // was constructed.
            get;
        }

        /// <summary>
        /// Is this Node in system space?  One context may have
        /// both root nodes of system and user spaces.  This allows access
        /// to Preferences on either path from both contexts.
        /// </summary>
        bool IsSystemNode
        {
            // Registry system nodes live under HKEY_LOCAL_MACHINE and user nodes under
            // HKEY_CURRENT_USER. File system nodes live under common application data, and file
            // user nodes under roaming application data.
            get;
        }

        /// <summary>
        /// IndexerName makes other .NET languages see this indexer as a property named Value.
        /// </summary>
        [IndexerName("Value")]
        object this[String key]
        {
            // Write-only, so values are read back through the typed Get methods.
            set;
        }

        //-----------------------------------------
        // Methods
        //-----------------------------------------
        /// <summary>
        ///   Get value associated with key if it exists.  Return default value
        ///   if key is null or not found.  Value can be null.
        /// </summary>
        /// <param name="key"> Key for getting value</param>
        /// <param name="def"> Default value if not found</param>
        /// <returns> Value found with key</returns>
        string GetString(string key, string def);

        /// <summary>
        ///   Get value associated with key if it exists.  Return default value
        ///   if key is null or not found.
        /// </summary>
        /// <param name="key"> key for getting value</param>
        /// <param name="def"> default value if not found</param>
        /// <returns> value corresponding to key</returns>
        bool GetBoolean(string key, bool def);

        /// <summary>
        ///   Get value associated with key if it exists.  Return default value
        ///   if key is null or not found.
        /// </summary>
        /// <param name="key"> key for retrieving value</param>
        /// <param name="def"> default value if object isnot found</param>
        /// <returns> value corresponding to key</returns>
        byte[] GetByteArray(string key, byte[] def);

        /// <summary>
        ///   Get value associated with key if it exists.  Return default value
        ///   if key is null or not found.
        /// </summary>
        /// <param name="key"> key for retrieving value</param>
        /// <param name="def"> default value if object isnot found</param>
        /// <returns> value corresponding to key</returns>
        double GetDouble(string key, double def);

        /// <summary>
        ///   Get value associated with key if it exists.  Return default value
        ///   if key is null or not found.
        /// </summary>
        /// <param name="key"> key for getting value</param>
        /// <param name="def"> default value if key is not found</param>
        /// <returns> value corresponding to key</returns>
        float GetSingle(string key, float def);

        /// <summary>
        ///   Get value associated with key if it exists.  Return default value
        ///   if key is null or not found.
        /// </summary>
        /// <param name="key"> key to get value for</param>
        /// <param name="def"> default value if key isn't found</param>
        /// <returns> value corresponding to key</returns>
        int GetInt32(string key, int def);

        /// <summary>
        ///   Get value associated with key if it exists.  Return default value
        ///   if key is null or not found.
        /// </summary>
        /// <param name="key"> key to get associated value for</param>
        /// <param name="def"> default value if key is not found</param>
        /// <returns> value for key</returns>
        long GetInt64(string key, long def);

        /// <summary>
        ///   Get value associated with key if it exists.  Return default value
        ///   if key is null or not found.
        /// </summary>
        /// <param name="key"> key to get value for</param>
        /// <param name="def"> default value if key cannot be found</param>
        /// <returns> value for key</returns>
        decimal GetDecimal(string key, decimal def);

        /// <summary>
        ///   get serialized object associated with key
        /// </summary>
        /// <param name="key"> Key to use to get object</param>
        /// <param name="def"> Default value if none can be found</param>
        /// <returns> Object associated with key</returns>
        object GetSerializedObject(string key, Type type, object def);

        /// <summary>
        ///   Remove all key-value pairs in this Node
        /// </summary>
        void RemoveAllPreferences();

        /// <summary>
        ///   Synchronize Preferences with backing store
        /// </summary>
        void SynchronizeWithStore();

        /// <summary>
        ///   get node for the given path name
        /// </summary>
        /// <param name="pathName">pathname for node being retrieved.</param>
        /// <returns>node at given path</returns>
        IPreferencesNode GetNodeForPath(string pathName);

        /// <summary>
        ///   Return whether node exists?
        /// </summary>
        /// <returns> node exists?</returns>
        bool NodeExists(string pathName);

        /// <summary>
        ///   Remove node given
        /// </summary>
        void RemoveNode();

        /// <summary>
        ///   Remove prefernece associated with key
        /// </summary>
        /// <param name="key"> Name of preference</param>
        /// <returns> success of removal of preference</returns>
        bool RemovePreference(string key);

        //------------------------------------------------
        // Event members
        //------------------------------------------------
        event ChildNodeEventHandler ChildNodeAdded;
        /// <summary>
        /// Raised with the removed child in ChildNodeEventArgs.
        /// </summary>
        event ChildNodeEventHandler ChildNodeRemoved;
        /// <summary>
        /// Raised with the key and the new value in PreferenceChangeEventArgs.
        /// </summary>
        event PreferenceChangeEventHandler PreferenceChanged;
    }
}
