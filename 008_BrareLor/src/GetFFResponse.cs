/*
 * Reply carrying the page as a Data string; here PageNo and PageType are strings, while PageTypeID
 * is the integer.
 */
using System;

namespace BrareLor
{
    public class GetFFResponse : BaseAspenMessage
    {
        public string RequestID;
        public int ErrorCode;
        public string PageNo;
        public string PageType;
        public int PageTypeID;
        public DateTime PageCreateTime;
        public string Data;
    }
}
