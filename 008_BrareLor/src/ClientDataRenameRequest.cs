/*
 * Request to rename SourcePath to DestPath under one ID and Branch.
 */
namespace BrareLor
{
    public class ClientDataRenameRequest : BaseAspenMessage
    {
        public string ID;
        public int Branch;
        public string SourcePath;
        public string DestPath;
    }
}
