/*
 * Asks for headlines using a SearchParameter, IsNext and IsPrev flags, and a SessionID.
 */
using System;

namespace BrareLor
{
    public class HeadlineRequest : BaseAspenMessage
    {
        public SearchParameter SearchParameter;
        public bool IsNext;
        public bool IsPrev;
        public int SessionID;
        public int TurnAround;
        public string NewsID;
        public DateTime DisplayTime;
    }
}
