/*
 * Headline reply; News starts as an empty list, and Count is set separately, not derived from News
 * here.
 */
using System.Collections.Generic;

namespace BrareLor
{
    public class HeadlineResponse : BaseAspenMessage
    {
        public string ErrorMessage;
        public bool IsAlert;
        public int SessionID;
        public int TurnAround;
        public int Count;
        public int ErrorCode;
        public int Flag;
        public List<HeadlineProperty> News = new List<HeadlineProperty>();
    }
}
