/*
 * Singleton store whose roots are the directory-based nodes of WindowsFilePreferencesNode.
 */
namespace Nap.Store
{
    public sealed class WindowsFileSystemStore : BackingStore
    {
        //---------------------------------------------------
        // Class data
        //---------------------------------------------------

        private static readonly WindowsFileSystemStore instance = new WindowsFileSystemStore();


        //---------------------------------------------------
        // Constructor
        //---------------------------------------------------
        private WindowsFileSystemStore()
        { }


        //---------------------------------------------------
        // Properties
        //---------------------------------------------------
        public static WindowsFileSystemStore Instance
        {
            get { return instance; }
        }


        //---------------------------------------------------
        // Methods
        //---------------------------------------------------

        protected internal override IPreferencesNode GetUserRootNodeFromStorage()
        {
          // On first use the user root getter may redirect the configuration directory by reading
          // the CfgDir.txt preference of the original user root, so the node returned can live
          // outside the default folder.
          return WindowsFilePreferencesNode.WindowsFileUserRootNode;
        }

        protected internal override IPreferencesNode GetSystemRootNodeFromStorage()
        {
          // The system root is created eagerly in WindowsFilePreferencesNode's static constructor
          // and never redirected.
          return WindowsFilePreferencesNode.WindowsFileSystemRootNode;
        }
    }
}
