/*
 * One reply shape for file operations, with one constructor for each kind of result: content,
 * plain success or failure, and file information. Any field a constructor does not set keeps its
 * default of false, zero or null.
 */
namespace BrareLor
{
    public class FileServiceResponse : BaseAspenMessage
    {
        public string RequestID;
        public string Data;
        public bool Success;
        public bool Exists;
        public bool IsDirectory;
        public long ModDateLow;
        public long ModDateHigh;
        public long FileSize;

        public FileServiceResponse() {}

        /// <summary>
        /// Content reply: sets Success and Exists to true and leaves the size and dates at zero.
        /// </summary>
        public FileServiceResponse(string requestID, string data)
        {
            RequestID = requestID;
            Data = data;
            Success = true;
            Exists = true;
        }

        /// <summary>
        /// Status-only reply: Exists and IsDirectory stay false even when success is true.
        /// </summary>
        public FileServiceResponse(string requestID, bool success)
        {
            RequestID = requestID;
            Success = success;
        }

        public FileServiceResponse(string requestID, bool exists, bool dir, 
            long modDateLow, long modDateHigh, long fileSize)
        {
            RequestID = requestID;
            Success = true;
            Exists = exists;
            IsDirectory = dir;
            ModDateHigh = modDateHigh;
            ModDateLow = modDateLow;
            FileSize = fileSize;
        }

        public override string ToString()
        {
            // A null Data is reported as length 0, so logging a status-only reply does not throw.
            return "FileServiceResponse success: " + Success + ", data len: " + (Data != null ?Data.Length:0);
        }
    }
}
