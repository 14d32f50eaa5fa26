/*
 * Holds the settings and paging state of one headline search session. Each private field sits
 * behind a plain get/set property with no checks, so any value, including null strings, is stored
 * as given. The constructor gives each session its own SearchState, which stays non-null until a
 * caller assigns null. HilitePosition is a separate pair of a start offset and a 16-bit length.
 */
using System;
using System.Net.Sockets;

namespace BrareLor
{
    public class HilitePosition
    {
        public int StartPosition;
        /// <summary>
        /// Int16, so the largest length it can hold is 32767.
        /// </summary>
        public Int16 Length;
    }

    public class SAPSession : IDisposable
    {
        private int m_nRefID;
        private int m_nSessionID;
        private int m_nHDLNumReq;
        private bool m_isDynamicHeadline;
        private string m_strExpression;
        private DateTime m_dStartTime;
        private DateTime m_dStopTime;
        private bool m_isOldestFirst;
        private int m_nTurnAround;
        private string m_strBlackbox;
        private byte m_bDropHeadlineOutOfWin;
        private bool m_isAlert;
        private SearchDirection m_SearchDirection;
        private SearchState m_searchState;
        /// <summary>
        /// Creating it here means two sessions share a SearchState only if a caller assigns the
        /// same instance to both.
        /// </summary>
        public SAPSession() { m_searchState = new SearchState(); }

        /// <summary>
        /// Releases nothing, so disposing a session leaves its fields as they were.
        /// </summary>
        public void Dispose() { }

        public int ReferenceID
        {
            get { return m_nRefID; }
            set { m_nRefID = value; }
        }
        public int SessionID
        {
            get { return m_nSessionID; }
            set { m_nSessionID = value; }
        }
        public bool IsAlert
        {
            get { return m_isAlert; }
            set { m_isAlert = value; }
        }
        public int HDLNumReq
        {
            get { return m_nHDLNumReq; }
            set { m_nHDLNumReq = value; }
        }
        public bool DynamicHeadline
        {
            get { return m_isDynamicHeadline; }
            set { m_isDynamicHeadline = value; }
        }
        public DateTime StartTime
        {
            get { return m_dStartTime; }
            set { m_dStartTime = value; }
        }
        public DateTime StopTime
        {
            get { return m_dStopTime; }
            set { m_dStopTime = value; }
        }
        /// <summary>
        /// The property is spelled OldDestFirst and reads and writes m_isOldestFirst.
        /// </summary>
        public bool OldDestFirst
        {
            get { return m_isOldestFirst; }
            set { m_isOldestFirst = value; }
        }
        public string Expression
        {
            get { return m_strExpression; }
            set { m_strExpression = value; }
        }
        public int TurnAround
        {
            get { return m_nTurnAround; }
            set { m_nTurnAround = value; }
        }
        public string BlackBox
        {
            get { return m_strBlackbox; }
            set { m_strBlackbox = value; }
        }
        /// <summary>
        /// A byte rather than a bool, so it can hold any value from 0 to 255.
        /// </summary>
        public byte DropHDLOutOfWin
        {
            get { return m_bDropHeadlineOutOfWin; }
            set { m_bDropHeadlineOutOfWin = value; }
        }
        /// <summary>
        /// SearchState has its own SearchDirection field; setting this property does not change
        /// that one.
        /// </summary>
        public SearchDirection SearchDirection
        {
            get { return m_SearchDirection; }
            set { m_SearchDirection = value; }
        }
        public SearchState SearchState
        {
            get { return m_searchState; }
            set { m_searchState = value; }
        }
    }

}
