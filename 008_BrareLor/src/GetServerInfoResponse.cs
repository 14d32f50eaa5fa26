/*
 * Server details reply: ServerName text, MtabVersion as a Double and an IsDeviceOptimized flag,
 * each a public field.
 */
using System;

using Newtonsoft.Json;

namespace BrareLor
{
    public class GetServerInfoResponse : BaseAspenMessage            //CSAMsgGetServerInfo
    {
        public String ServerName;           //CSAMsg.misc.ServerName 320bytes

        public Double MtabVersion;          //CSAMsg.misc.MtabVersion	4bytes

        public Boolean IsDeviceOptimized;   //CSAMsg.misc.b_DeviceOptimized 1byte
    }
}
