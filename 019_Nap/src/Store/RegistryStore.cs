/*
 * Singleton store whose user and system roots are the two registry roots built in
 * RegistryPreferencesNode's static constructor.
 */
namespace Nap.Store
{
    public sealed class RegistryStore : BackingStore
    {
        //---------------------------------------------------
        // Class data
        //---------------------------------------------------

        private static readonly RegistryStore instance = new RegistryStore();


        //---------------------------------------------------
        // Constructor
        //---------------------------------------------------
        private RegistryStore()
        {}


        //---------------------------------------------------
        // Properties
        //---------------------------------------------------
        public static RegistryStore Instance
        {
            get { return instance; }
        }


        //---------------------------------------------------
        // Methods
        //---------------------------------------------------

        protected internal override IPreferencesNode GetUserRootNodeFromStorage()
        {
            // First access here runs RegistryPreferencesNode's type initializer. A registry
            // failure there surfaces at this call as a TypeInitializationException wrapping
            // PreferencesStorageException.
            return RegistryPreferencesNode.RegistryUserRootNode;
        }

        protected internal override IPreferencesNode GetSystemRootNodeFromStorage()
        {
            // Returns the root kept under the local machine hive, created in the same initializer
            // as the user root.
            return RegistryPreferencesNode.RegistrySystemRootNode;
        }
    }
}
