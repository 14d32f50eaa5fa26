/*
 * Reply to a bars request; TimeSeries starts as an empty list, so it serializes as [] rather than
 * null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrareLor
{
    public class GetBarsResponse : BaseAspenMessage
    {
        public string RequestID;
        public string Symbol;
        public DateTime NextTime;
        public int Flag;
        public int ErrorCode;
        public List<string> TimeSeries = new List<string>();



        }
    }
