/*
 * Reply holding one DateTime, ServerTime, the only field it adds.
 */
using System;

using Newtonsoft.Json;

namespace BrareLor
{
    public class GetServerTimeResponse : BaseAspenMessage     //CSAMsgServerTime
    {
        public DateTime ServerTime;   //CSAMsgServerTime UINT64  timeStamp 
    }
}
