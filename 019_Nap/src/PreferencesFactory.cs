/*
 * Static entry points that obtain root and project nodes from a BackingStore. GetProjectNode
 * always resolves against BeltaLiaStore's user root, which is null until
 * initBeltaLiaPreferencesNode has been called.
 */
namespace Nap;

using SelreVel.IO;
using Nap.Store;

public abstract class PreferencesFactory
{
    public static IPreferencesNode GetUserRootNode(BackingStore factory)
    {
        return factory.GetUserRootNodeFromStorage();
    }

    public static IPreferencesNode GetSystemRootNode(BackingStore factory)
    {
        return factory.GetSystemRootNodeFromStorage();
    }

    private static IPreferencesNode GetUserProjectNode(BackingStore factory, string nodeName)
    {
        return PreferencesFactory.GetUserRootNode(factory).GetNodeForPath(nodeName);
    }

    private static IPreferencesNode GetSystemProjectNode(BackingStore factory, string nodeName)
    {
        // For the ISUserStore, a system project node is looked up under the user root instead.
        if (factory == ISUserStore.Instance)
        {
            return GetUserProjectNode(factory, nodeName);
        }
        return GetSystemRootNode(factory).GetNodeForPath(nodeName);
    }

    public static void SetCfgDir(string cfgDir)
    {
        WindowsFilePreferencesNode.ResetWindowsFileUserRootNode(cfgDir);
    }

    public static void initBeltaLiaPreferencesNode(IClientDataHandler clientDataHandler)
    {
        BeltaLiaPreferencesNode.initBeltaLiaPreferencesNode(clientDataHandler);
    }

    public static IPreferencesNode GetProjectNode(string nodeName)
    {
        IPreferencesNode rootUser = PreferencesFactory.GetUserRootNode(BeltaLiaStore.Instance);
        // A null nodeName returns the root itself. Otherwise GetNodeForPath resolves the name,
        // loading any missing nodes along the path.
        if (nodeName == null)
        {
            return rootUser;
        }
        else
        {
            return rootUser.GetNodeForPath(nodeName);
        }
    }

}
