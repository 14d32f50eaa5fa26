using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace FFLibrary
{
    public class PageStory
    {
        public string PageID;
        public string Story; //story line
    }
    public class PageRange
    {

        public string PageID;
        public string PageStart;
        public string PageEnd;

    }
    public interface IGetFFTool
    {
        void IsAlive();
        /// <summary>
        /// Returns an int status and fills lstFFProperties through the ref list; the wait for a
        /// result is bounded by nWaitResultTimeoutInSecond seconds.
        /// </summary>
        int GetFF(string strWSAWebsocketURI, string strJACCIPPort, string strAspenUsername, string strAspenPassword, int nWaitResultTimeoutInSecond,
            ref List<FFProperty> lstFFProperties);

    }
    /// <summary>
    /// MinValue in the two last-time fields means the step has not yet succeeded; the other two
    /// fields take the time this object was created.
    /// </summary>
    public class ProcessState
    {
        /// <summary>
        /// the last time that successfully get ff from historian
        /// </summary>
        public DateTime _lastTimeOfGetFFFormServer = DateTime.MinValue;
        /// <summary>
        /// the last time got ini setting from file
        /// </summary>
        public DateTime _lastTimeOfLoadFFFromFile = DateTime.MinValue;
        /// <summary>
        /// start time of service
        /// </summary>
        public DateTime _serviceStartTime = DateTime.Now;
        /// <summary>
        /// to record the next time of processing FF
        /// </summary>
        public DateTime _nexTimeToProcess = DateTime.Now;
    }
}
