/*
 * Asks for information about the item at Path, addressed by ID and Branch.
 */
namespace BrareLor
{
    public class ClientDataGetFileInfoRequest:BaseAspenMessage
    {
        public string ID;
        public int Branch;
        public string Path;
    };
}
