/*
 * Plain holder for a byte buffer and its used length, a flag, an opaque closure and a gateway
 * reference.
 */
using System;
using SelreVel.Core.ServerConnection;

namespace ELNODOR.ChartAdapter
{
    public class ClientWorkItem
    {
        public byte[] Bytes;
        public int ByteCount;
        public bool ExternalFlag;
        public Object Closure;

        public ExtConGateway ServerMgr;
    }
}
