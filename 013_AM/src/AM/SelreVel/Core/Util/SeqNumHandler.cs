/*
 * Issues sequence numbers from two disjoint ranges under a lock on the instance. When a request
 * expects a reply, it is stored in a 5000-slot table by its number; getOutSeqNum returns that
 * entry and clearSeqNum empties the slot.
 */
using AM.SelreVel.Core.Msg.asapClientRqst;

namespace AM.SelreVel.Core.Util
{
	public class SeqNumHandler
	{
		internal const int MAX_SEQ_NUM_ZONE1 = 2500;

		internal const int MAX_SEQ_NUM_ZONE2 = 5000;

		private volatile int mySeqNum = 1;

		private volatile int mySeqNumNative = MAX_SEQ_NUM_ZONE1;

		private volatile BaseClientSynchRqst[] msgArray;

		public int MaxSeqNo => MAX_SEQ_NUM_ZONE2;

		internal SeqNumHandler()
		{
			msgArray = new BaseClientSynchRqst[MAX_SEQ_NUM_ZONE2];
		}

		/// <summary>
		/// Increments before use, so the first number is 2. After 2499 comes 1, giving the range 1
		/// to 2499.
		/// </summary>
		private int incSeqNum()
		{
			mySeqNum++;
			if (mySeqNum > MAX_SEQ_NUM_ZONE1 - 1)
			{
				mySeqNum = 1;
			}
			return mySeqNum;
		}

		/// <summary>
		/// After 4999 comes 2500, so these numbers never collide with the other range.
		/// </summary>
		private int incSeqNumNative()
		{
			mySeqNumNative++;
			if (mySeqNumNative >= MAX_SEQ_NUM_ZONE2)
			{
				mySeqNumNative = MAX_SEQ_NUM_ZONE1;
			}
			return mySeqNumNative;
		}

		internal int addNewSeqNumNative(BaseClientSynchRqst element)
		{
			lock (this)
			{
				incSeqNumNative();
				element.Seqnum = mySeqNumNative;
				if (element.IsReplyExpected())
				{
					// A later request that wraps round to the same number replaces this entry.
					msgArray[mySeqNumNative] = element;
				}
				return mySeqNumNative & 0xFFFF;
			}
		}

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

		internal BaseClientSynchRqst getOutSeqNum(int index)
		{
			if (index >= MAX_SEQ_NUM_ZONE2)
			{
				return null;
			}
			return msgArray[index];
		}

		internal void clearSeqNum(int index)
		{
			msgArray[index] = null;
		}
	}
}
