/*
 * Directory listing request whose fields match ClientDataDirRequest exactly.
 */
namespace BrareLor
{
    public class ClientDataDirExRequest : BaseAspenMessage
    {
        public string ID;
        public int Branch;
        public string Path;
        public bool Recursive;
    }
}
