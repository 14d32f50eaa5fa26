/*
 * Reply whose message field is spelled ErrorMessgage, which is also its serialized key.
 */
namespace BrareLor
{
    public class OpenNewsServiceResponse : BaseAspenMessage
    {
        public int ErrorCode;
        public string ErrorMessgage;
        public string DownloadURL;
    }
}
