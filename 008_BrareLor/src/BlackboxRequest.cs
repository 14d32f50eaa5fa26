/*
 * Request message carrying a Data string with its RequestID, a TypeOfService number and the IsLast
 * and IsCompress flags.
 */
using System;

namespace BrareLor
{
    public class BlackboxRequest : BaseAspenMessage     //CSAMsgBBRequest
    {
        public String Data;    //CSAMsgBBRequest.Data
        public String RequestID;  //CSAMsgBBRequest.RequestID
        public Int32 TypeOfService;
        public Boolean IsLast;     //CSAMsgBBRequest.IsLast
        public Boolean IsCompress; //CSAMsgBBRequest.IsCompress
    }
}
