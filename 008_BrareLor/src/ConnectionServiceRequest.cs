/*
 * Request that carries one field, the ServiceIP string, and nothing else.
 */
using System;

namespace BrareLor
{
    public class ConnectionServiceRequest : BaseAspenMessage
    {
        public String ServiceIP;
    }
}
