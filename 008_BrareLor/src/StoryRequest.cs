/*
 * Requests one story by NEWSID within a news SessionID, with a display time and a query.
 */
using System;

namespace BrareLor
{
    public class StoryRequest : BaseAspenMessage
    {
        //story request
        public string NEWSID;
        public int SessionID;
        public int TurnAround;
        public DateTime DisplayTime;
        public string Query;
    }
}
