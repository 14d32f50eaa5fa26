using System;

namespace SelreVel.Core.Util
{

    using SelreVel.Logging;
    using System.Reflection;
    using SelreVel.Core.Msg.asapClientRqst;

    internal class SeqNumHandler
    {

        private readonly ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal const int MAX_SEQ_NUM = 32000;

        private volatile int mySeqNum = 1;

        /*
        * this array is aligned with the sequence numbers.  
        * once a message is sent, the seqnum message array will be updated 
        * with a reference to the message.  when the client receives back a 
        * response to the request, it will look up the original message 
        * sent in this array.
        */
        private volatile BaseClientSynchRqst[] msgArray;

        internal volatile int initialNum = 1;

        /**
        * manages the sequence number array so that request messages
        * can always be properly associated with response messages.
        */
        internal SeqNumHandler()
        {
            msgArray = new BaseClientSynchRqst[MAX_SEQ_NUM];
        }

        /**
        * sets the first sequence number to use, and the number
        * the sequence restarts from when it reaches the limit.
        */
        internal void SetInitialSeqNum(int num)
        {
            lock (this)
            {
                if (num > 0 && num < MAX_SEQ_NUM)
                {
                    initialNum = num;
                    mySeqNum = num;
                }
            }
        }

        /**
        * increments and returns the mySeqNum of the current
        * message. it implicitly resets mySeqNum if it 
        * is at the limit of the msgArray.
        */
        private int incSeqNum()
        {
            short roll = 0;
            do
            {
                if (roll++ >= MAX_SEQ_NUM)
                {
                    log.Warn("All SeqNUM are full!!!");
                    break;
                }
                if (++mySeqNum >= MAX_SEQ_NUM)
                {
                    if (log.IsDebugEnabled)
                    {
                        log.Debug("SeqNUM reset!!!");
                    }
                    mySeqNum = initialNum;
                }
            } while (msgArray[mySeqNum] != null);

            return mySeqNum;
        }

        /**
        * stores a new message if it should require and acknowledge
        * from the server.  in the event that no response is expected
        * from the server, this sequence number is not stored.
        * 
        * if one is to be expected, then a sequence number is kept with it
        * so that it can be removed from storage once the message has been
        * properly handled clientside. 
        * 
        * this method increments the sequence number, assigns it to the
        * message and returns it.
        *
        * @param The message to add to list to send to back end
        * @return the sequence number to use
        */
        internal int addNewSeqNum(BaseClientSynchRqst element)
        {
            lock (this)
            {
                incSeqNum();

                element.Seqnum = mySeqNum;

                if (element.IsReplyExpected())
                {
                    msgArray[mySeqNum] = element;
                }

                return mySeqNum & 0xFFFF;
            }
        }

        /**
        * quick return the a message that has a seqnum
        *
        * 0 does not have a seqnum so the above return value
        * would specify to exit immediately.
        *
        * @param index the index to return the client request.
        * @return the client request associated with the index.
        */
        internal BaseClientSynchRqst getOutSeqNum(int index)
        {
            if (index < initialNum || index >= MAX_SEQ_NUM)
            {
                return null;
            }

            lock (this)
            {
                return msgArray[index];
            }
        }

        /**
        * clears out a seqnum based on its placement in the array.
        * 
        * @param index the seqnum/index to clear.
        */
        internal void clearSeqNum(int index)
        {
            lock (this)
            {
                msgArray[index] = null;
            }
        }

        /**
         * clear all sequence number
         */
        public void clearAllSeqNum()
        {
            lock (this)
            {
                Array.Clear(msgArray, 0, MAX_SEQ_NUM);
            }
            log.Warn("Clear all SeqNUM!!!");
        }
    }
}
