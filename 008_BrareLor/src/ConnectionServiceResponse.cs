/*
 * Reply to the service connection request: ErrorCode plus ErrorMessage.
 */
using System;

namespace BrareLor
{
    public class ConnectionServiceResponse : BaseAspenMessage
    {
        public Int32 ErrorCode;
        public String ErrorMessage;
    }
}
