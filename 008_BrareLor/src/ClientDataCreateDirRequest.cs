/*
 * Request to create a directory at Path, addressed by ID and integer Branch.
 */
namespace BrareLor
{
    public class ClientDataCreateDirRequest : BaseAspenMessage
    {
        public string ID;
        public int Branch;
        public string Path;
    };
}
