/*
 * Reply to the request message, with the same five fields: Data, RequestID, TypeOfService, IsLast
 * and IsCompress.
 */
using System;

namespace BrareLor
{
    public class BlackboxResponse : BaseAspenMessage       //CSAMsgBBReply
    {
        public String Data;    //CSAMsgBBReply.Data
        public String RequestID;    //CSAMsgBBReply.RequestID
        public Int32 TypeOfService;
        public Boolean IsLast;    //CSAMsgBBReply.IsLast
        public Boolean IsCompress;      //CSAMsgBBReply.IsCompress
    }
}
