/*
 * Carries string Data for Filename, addressed by ID and Branch.
 */
namespace BrareLor
{
    public class ClientDataWriteFileRequest:BaseAspenMessage
    {
        public string ID;
        public int Branch;
        public string Filename;
        public string Data;
    }
}
