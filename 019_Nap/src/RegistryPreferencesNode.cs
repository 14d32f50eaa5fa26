/*
 * Keeps preferences in the Windows registry. Each node is a registry key under a per-domain base
 * path, in the local machine hive for system nodes or the current user hive for user nodes, and
 * each preference is a named value of that key. The base AbstractPreferencesNode calls the
 * Storage* overrides, which map directly onto RegistryKey calls. Both roots are built when the
 * type is first used, and child keys are opened or created as soon as a child node is requested.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Policy;
using Microsoft.Win32;

using Util = Nap.Util;


namespace Nap
{
    internal class RegistryPreferencesNode : AbstractPreferencesNode
    {
        private const char RegistryPathSeparatorChar = '\\';

        private readonly RegistryKey registryRepresentative;

        /// <summary>
        /// Base path for every node key, ending in a separator. The middle part is the identity
        /// from Util.Isolator.GetDomainIdentity, so each domain identity gets its own subtree.
        /// </summary>
        private static readonly string appSpecificRegKeyName
            = "Software\\TelveNix\\Preferences\\" + Util.Isolator.GetDomainIdentity(AppDomain.CurrentDomain) + "\\";

        private static readonly IPreferencesNode registrySystemRootNode;

        internal static IPreferencesNode RegistrySystemRootNode
        {
            get { return registrySystemRootNode; }
        }

        private static readonly IPreferencesNode registryUserRootNode;

        internal static IPreferencesNode RegistryUserRootNode
        {
            get { return registryUserRootNode; }
        }

        /// <summary>
        /// A failure is wrapped in PreferencesStorageException, which callers then receive inside a
        /// TypeInitializationException, and later uses of the type fail as well.
        /// </summary>
        static RegistryPreferencesNode()
        {
            try
            {
                registrySystemRootNode = new RegistryPreferencesNode(null, string.Empty, true);
                registryUserRootNode = new RegistryPreferencesNode(null, string.Empty, false);
            }
            catch (Exception e)
            {
                throw new PreferencesStorageException("Exception raised while initializing RegistryUserPreferencesNode", e);
            }
        }


        //------------------------------------ constructor ----------------

        private RegistryPreferencesNode(AbstractPreferencesNode parent, string name, bool isSystemNode)
            : base(parent, name, isSystemNode)
        {
            try
            {
              if (isSystemNode)
              {
                registryRepresentative = Registry.LocalMachine.CreateSubKey(appSpecificRegKeyName
                  + absolutePath.Replace('/', '\\'));
              }
              else
              {
                registryRepresentative = Registry.CurrentUser.CreateSubKey(appSpecificRegKeyName
                  + absolutePath.Replace('/', '\\'));
              }
            }
            catch (Exception e)
            {
                throw new PreferencesStorageException("Exception raised while creating RegistryUserPreferencesNode", e);
            }
        }

        //--------------------------- abstract pattern implementation -----------

        protected override IPreferencesNode StorageGetChildNodeForPath(string childNodeName)
        {
            // Children inherit the system or user flag of this node.
            return new RegistryPreferencesNode(this, childNodeName, isSystemNode);
        }

        protected override void StorageSynchronize()
        {
            registryRepresentative.Flush();
        }

        protected override byte[] StorageGetBinary(string key)
        {
            // Returns null when the value is missing. A value stored as text makes this cast throw
            // InvalidCastException.
            return (byte[])registryRepresentative.GetValue(key);
        }

        protected override object StorageGetSerializedObject(string key, Type type)
        {
            // Serialized objects are kept as binary values and read back through the base
            // DeserializeObject from an in-memory stream.
            byte[] o = (byte[])registryRepresentative.GetValue(key);
            if (o != null)
            {
                using (Stream s = new MemoryStream(o))
                {
                  return DeserializeObject(s, key, type);
                }
            }
            else
                return null;
        }

        protected override string StorageGetText(string key)
        {
            return (string) registryRepresentative.GetValue(key);
        }

        protected override string[] StorageKeys()
        {
            return registryRepresentative.GetValueNames();
        }

        protected override void StoragePutBinary(string key, byte[] val)
        {
            registryRepresentative.SetValue(key, val);
        }

        protected override void StoragePutSerializableObject(string key, object val)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                SerializeObject(ms, key, val);
                byte[] valAsBytes = ms.ToArray();
                registryRepresentative.SetValue(key, valAsBytes);
            }
        }

        protected override void StoragePutText(string key, string val)
        {
            registryRepresentative.SetValue(key, val);
        }

        protected override void StorageRemoveAllPreferencesFromNode()
        {
            // Value names are captured first and then deleted. Subkeys holding child nodes are
            // left in place.
            String[] keys = registryRepresentative.GetValueNames();
            for (int i = 0; i < keys.Length; ++i)
            {
                registryRepresentative.DeleteValue(keys[i]);
            }
        }

        /// <summary>
        /// Needs the parent to be a RegistryPreferencesNode. The parent's key deletes this node's
        /// subtree by name, and only then is this node's own handle closed.
        /// </summary>
        protected override void StorageRemoveNode()
        {
            ((RegistryPreferencesNode)parent).registryRepresentative.DeleteSubKeyTree(name);
            registryRepresentative.Close();
        }

        protected override bool StorageRemovePreferenceFromNode(string key)
        {
            bool returnCode;
            // A missing value reports false without any change. An existing value is deleted and
            // reports true.
            if (registryRepresentative.GetValue(key) != null)
            {
                registryRepresentative.DeleteValue(key);
                returnCode = true;
            }
            else
            {
                returnCode = false;
            }
            return returnCode;
        }
    }
}
