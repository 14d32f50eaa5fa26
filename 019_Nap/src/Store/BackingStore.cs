/*
 * Abstract source of the user and system root preference nodes. Each concrete store returns the
 * roots of its own node type.
 */
namespace Nap.Store
{
    public abstract class BackingStore
    {
        //---------------------------------------------------
        // Methods
        //---------------------------------------------------
        protected internal abstract IPreferencesNode GetUserRootNodeFromStorage();
        protected internal abstract IPreferencesNode GetSystemRootNodeFromStorage();
    }
}
