/*
 * Connection reply holding an Int32 ErrorCode and its text Description.
 */
using System;

namespace BrareLor
{
    public class ConnectionResponse : BaseAspenMessage
    {
        //CSAMsgErrorDesc
        public Int32 ErrorCode;
        public String Description;
    }
}
