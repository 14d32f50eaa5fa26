/*
 * Keeps a static map from integer ids to handler instances so a handler can be found again by id.
 * Each constructor takes the next id from a shared counter and registers itself. Because
 * Interlocked.Increment returns the new value and the counter starts at 1, the first handler gets
 * id 2. DoRequest sends a payload only if the handler is not disposed and has a client id of 0 or
 * more, and any exception it raises is swallowed.
 */
using System.Collections.Generic;
using AM.SelreVel.Core.API.Util;
using AM.SelreVel.Core.Msg.asapClientRqst;
using System.Threading;

namespace AM.SelreVel.Core.API.ThaiNews
{
    public sealed class ThaiNewsHandler
    {
        private static int NextNewsHandlerId = 1;
        private static IDictionary<int, ThaiNewsHandler> handlerMap = new Dictionary<int, ThaiNewsHandler>(10);
        public ThaiNewsNoticeEventHandler noticeHandler;
        public ThaiNewsResponseEventHandler responseHandler;

        private int id;
        private bool isDisposed;
        private int seqNum;
        private int tqClientID;

        public ThaiNewsHandler()
        {
            id = Interlocked.Increment(ref NextNewsHandlerId);
            handlerMap.Add(id, this);
            // -1 means no client id has been assigned yet; DoRequest ignores payloads until the id
            // is set.
            tqClientID = -1;
            seqNum = 1;
        }


        public int TQClientID
        {
            get { return tqClientID; } set { tqClientID = value; }
        }

        public void SendRequest(byte[] msg)
        {
        }

        private void DoRequest(IAspenDisposable sender, object parms)
        {
            try
            {
                if (isDisposed)
                {
                    return;
                }

                if (TQClientID < 0)
                { // This shouldn't happen...
                    return;
                }

                byte[] data = (byte[])parms;

                // seqNum starts at 1 and is pre-incremented, so the first request uses sequence
                // number 2.
                new ThaiNewsRqst(data, ++seqNum, this);

            }
            catch
            {
                return;
            }
        }

        internal int ID { get { return id; } }

        internal static ThaiNewsHandler GetNewsMessageHandler(int id)
        {
            // Returns null for an id that was never registered.
            if (handlerMap.ContainsKey(id)) return handlerMap[id];
            return null;
        }
    }
}
