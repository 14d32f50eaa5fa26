/*
 * Directory listing request for Path, addressed by ID and Branch, with a Recursive flag.
 */
namespace BrareLor
{
    public class ClientDataDirRequest: BaseAspenMessage
    {
        public string ID;
        public int Branch;
        public string Path;
        public bool Recursive;
    }
}
