/*
 * Builds a story request or wraps a received one. The new buffer holds the type, the two-byte
 * client ID, the session and query bytes, the 32-byte news ID at offset 5, the stemming flag at 37
 * and the prefixed query text from 38.
 */
using System;

using SelreVel.Core.Util;

namespace SelreVel.Core.API.ThaiNews
{
    /// <summary>
    /// Description of TQStoryRqst.
    /// </summary>
    public sealed class TQStoryRqst : TQNewsMessageBase {
        public TQStoryRqst(byte[] data) : base(data) {
        }

        public TQStoryRqst(int clientID, int sessionID, int queryID, byte[] newsID, bool isStemming, string queryText) : base(MSG_STORY_REQUEST, 1 + 2 + 1 + 1 + 32 + 1 + queryText.Length + 1) {
            int offset = MSG_DATA_OFFSET;
            BytePacker.pack2ByteNum(data, offset, clientID);
            offset += CLIENT_ID_LEN;
            data[offset++] = (byte)sessionID;
            data[offset++] = (byte)queryID;
            // newsID must hold at least 32 bytes, or BlockCopy throws ArgumentException.
            System.Buffer.BlockCopy(newsID, 0, data, offset, 32);
            offset += 32;
            data[offset++] = (byte)(isStemming ? 0x01: 0x00);
            int length;
            packVarLengthString(queryText, offset, out length);
        }

        public override int getMessageType() {
            return MSG_STORY_REQUEST;
        }
    }
}
