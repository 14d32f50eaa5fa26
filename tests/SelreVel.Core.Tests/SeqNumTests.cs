using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.Util;
using Xunit;

namespace SelreVel.Core.Tests
{
    /// <summary>Sequence numbers that match replies to their requests.</summary>
    public class SeqNumTests
    {
        [Fact]
        public void Numbers_FollowTheInitialNumber_AndFindTheirRequest()
        {
            SeqNumHandler h = new SeqNumHandler();
            GetServerInfoRqst a = new GetServerInfoRqst(0);
            GetServerInfoRqst b = new GetServerInfoRqst(0);
            Assert.Equal(2, h.addNewSeqNum(a));
            Assert.Equal(3, h.addNewSeqNum(b));
            Assert.Equal(3, b.Seqnum);
            Assert.Same(a, h.getOutSeqNum(2));
            h.clearSeqNum(2);
            Assert.Null(h.getOutSeqNum(2));
            Assert.Null(h.getOutSeqNum(SeqNumHandler.MAX_SEQ_NUM));
        }

        [Fact]
        public void AtTheLimit_NumbersRestart_AndSkipOutstandingRequests()
        {
            SeqNumHandler h = new SeqNumHandler();
            h.SetInitialSeqNum(SeqNumHandler.MAX_SEQ_NUM - 3);
            GetServerInfoRqst held = new GetServerInfoRqst(0);
            Assert.Equal(SeqNumHandler.MAX_SEQ_NUM - 2, h.addNewSeqNum(held));
            Assert.Equal(SeqNumHandler.MAX_SEQ_NUM - 1, h.addNewSeqNum(new GetServerInfoRqst(0)));
            h.clearSeqNum(SeqNumHandler.MAX_SEQ_NUM - 1);
            // Past the limit the count restarts at the initial number; the next free slot is used,
            // and the one still waiting for its reply is passed over.
            Assert.Equal(SeqNumHandler.MAX_SEQ_NUM - 3, h.addNewSeqNum(new GetServerInfoRqst(0)));
            Assert.Equal(SeqNumHandler.MAX_SEQ_NUM - 1, h.addNewSeqNum(new GetServerInfoRqst(0)));
        }
    }
}
