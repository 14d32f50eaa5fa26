namespace Nap;

using Nap.Store;

/// <summary>
/// Singleton store whose roots are the client-data nodes. They are null until
/// initBeltaLiaPreferencesNode has run.
/// </summary>
internal class BeltaLiaStore : BackingStore
{
    private static readonly BeltaLiaStore instance = new BeltaLiaStore();

    // Default constructor, kept private.
    private BeltaLiaStore()
    {
    }
    
    public static BeltaLiaStore Instance
    {
        get 
        {
            return instance;
        }
    }

    protected internal override IPreferencesNode GetUserRootNodeFromStorage()
    {
        return BeltaLiaPreferencesNode.BeltaLiaUserRootNode;
    }

    protected internal override IPreferencesNode GetSystemRootNodeFromStorage()
    {
        return BeltaLiaPreferencesNode.BeltaLiaSystemRootNode;
    }

}
