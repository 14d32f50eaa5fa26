/*
 * Wraps a raw payload in a CLIENT_NEWS message with the caller's sequence number. It also parses
 * the same payload into a TQNewsMessageBase so the request can say, via ResponseExpected, whether
 * a reply should be awaited.
 */
using SelreVel.Core.API.ThaiNews;
namespace SelreVel.Core.Msg.asapClientRqst
{
    internal sealed class ThaiNewsRqst : BaseClientSynchRqst
    {
        private const int DATA_OFFSET = HEADER_LEN; //17-end Data to send to TQNews server
        private int handlerID;
        private TQNewsMessageBase msg;

        internal ThaiNewsRqst(byte[] data, int mySeqNum,ThaiNewsHandler tnHandler) : base(DATA_OFFSET+data.Length, ClientMsgType.CLIENT_NEWS,0,mySeqNum)
        {
            // Parsed before the copy, so if the factory throws, construction fails and no message
            // object is made.
            msg = TQNewsMessageBase.factory(data);
            for (int i = 0; i < data.Length; i++)
            {
                Bytes[DATA_OFFSET + i] = data[i];
            }
            handlerID = tnHandler.ID;
        }

        internal int HandlerID
        {
            get
            {
                return handlerID;
            }
        }

        internal TQNewsMessageBase TQMsg
        {
            get
            {
                return msg;
            }
        }

        internal override bool ResponseExpected
        {
            get
            {
                // False only for REQUEST_HEADLINE_UPDATE; every other message type expects a
                // response.
                return TQMsg.getMessageType() != TQNewsMessageBase.REQUEST_HEADLINE_UPDATE;
            }
        }
        public override string ToString()
        {
            System.Text.StringBuilder re=new System.Text.StringBuilder();
            re.Append(GetType().FullName);
            // The closing bracket is appended after the base text.
            re.Append(base.ToString()+"]");
            return re.ToString();
        }
    }
}
