/*
 * Common reply fields: a request id plus a numeric error code and message.
 */
namespace SQLiteEntity
{
    public class TSSResponseMessage
    {
        public string RequestId;
        public int ErrCode;
        public string ErrMsg;

        public TSSResponseMessage()
        {
        }
    }
}
