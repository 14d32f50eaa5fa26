/*
 * Singleton store that hands out the isolated-storage user root node and offers no system root.
 */
using System;


namespace Nap.Store
{
    public class ISUserStore : BackingStore
    {
        //---------------------------------------------------
        // Class data
        //---------------------------------------------------
        private static readonly ISUserStore instance = new ISUserStore();


        //---------------------------------------------------
        // Constructor
        //---------------------------------------------------
        private ISUserStore()
        {}


        //---------------------------------------------------
        // Properties
        //---------------------------------------------------
        public static ISUserStore Instance
        {
            get { return instance; }
        }


        //---------------------------------------------------  
        // Methods
        //---------------------------------------------------  
        protected internal override IPreferencesNode GetUserRootNodeFromStorage()
        {
            // Delegates to the static ISUserRootNode property of ISPreferencesNode. No node is
            // created here.
            return ISPreferencesNode.ISUserRootNode;
        }

        protected internal override IPreferencesNode GetSystemRootNodeFromStorage()
        {
            // Any request for a system-wide root fails with NotSupportedException, so callers of
            // this store can use only the user root.
            throw new NotSupportedException("Isolated storage does not support system-wide preferences root.");
        }
    }
}
